namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// How the home page shows a contact: as a link to open, or as text to read.
    /// </summary>
    public enum ContactType
    {
        Text,
        Link
    }
}
