namespace Lantedor.Sentinel.Common.Interfaces.Video
{
    /// <summary>
    /// The viewer that renders the video of a content.
    /// </summary>
    public interface IVideoViewer
    {
    }
}
