// Stand-in for the SDK's video contract (the framework assembly is not here): motion detection on a video.
namespace Lantedor.Synergis.Common.Interfaces.Video
{
    public interface IVideoMotion
    {
    }
}
