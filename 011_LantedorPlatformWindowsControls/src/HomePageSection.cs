namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The sections of the home page.
    /// </summary>
    public enum HomePageSection
    {
        Tasks,
        PrivateTasks,
        PublicTasks,
        Search,
        Tools,
        About
    }
}
