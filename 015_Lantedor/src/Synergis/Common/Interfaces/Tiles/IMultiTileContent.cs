namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// A content group whose contents are shown in several tiles at once.
    /// </summary>
    public interface IMultiTileContent : ITileContentGroup
    {
    }
}
