namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// The kind of input that an event search item asks for.
    /// </summary>
    public enum EventSearchInputType
    {
        None,
        Text,
        Numeric
    }
}
