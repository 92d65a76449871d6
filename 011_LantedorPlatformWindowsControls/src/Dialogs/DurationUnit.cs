namespace Lantedor.Platform.Windows.Controls.Dialogs
{
    /// <summary>
    /// Unit of the maintenance duration chosen in the <see cref="MaintenanceModeDlg"/>.
    /// </summary>
    public enum DurationUnit
    {
        Minutes,
        Hours,
        Days
    }
}
