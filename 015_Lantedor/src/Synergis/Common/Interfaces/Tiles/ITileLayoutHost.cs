namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// A page that shows a tile layout of its own.
    /// </summary>
    public interface ITileLayoutHost
    {
        ITileLayout DisplayedLayout { get; }
    }
}
