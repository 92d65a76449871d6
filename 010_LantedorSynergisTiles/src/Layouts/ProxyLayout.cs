namespace Lantedor.Synergis.Tiles.Layouts
{
    /// <summary>
    /// Represents a base class for the tile pages that follow the events of the directory.
    /// </summary>
    public abstract class ProxyLayout : EventsLayout
    {
    }
}
