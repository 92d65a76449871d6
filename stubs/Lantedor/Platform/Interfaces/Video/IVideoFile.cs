// Stand-in for the platform's video contract (the framework assembly is not here): a video file of a media archive.
using System;

namespace Lantedor.Platform.Interfaces.Video
{
    public interface IVideoFile
    {
        string FilePath { get; }

        string FileUrl { get; set; }

        DateTime StartTime { get; }

        DateTime EndTime { get; }

        string CameraName { get; }
    }
}
