namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// A tile content that shows a snapshot of a video content.
    /// </summary>
    public interface IVideoSnapshotContent : ITileContent
    {
    }
}
