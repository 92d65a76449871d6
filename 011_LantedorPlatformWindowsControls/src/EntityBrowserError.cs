namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Why an entity browser query failed.
    /// </summary>
    public enum EntityBrowserError
    {
        None,
        TooManyResults,
        Timeout
    }
}
