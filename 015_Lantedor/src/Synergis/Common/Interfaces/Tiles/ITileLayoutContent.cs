namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// The contents of a whole tile layout.
    /// </summary>
    public interface ITileLayoutContent : IMultiTileContent
    {
    }
}
