namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// A tile content that can be played back.
    /// </summary>
    public interface IPlaybackContent : ITileContent
    {
    }
}
