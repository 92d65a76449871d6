namespace Lantedor.Synergis.Reporting.AutoVu.Enumerations
{
    /// <summary>
    /// The unit of a vehicle speed.
    /// </summary>
    public enum VehicleSpeedUnit
    {
        Unknown,
        Kmh,
        Mph
    }
}
