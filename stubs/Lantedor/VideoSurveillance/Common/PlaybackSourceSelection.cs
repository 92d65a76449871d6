// Stand-in for the video framework (the framework assembly is not here): an archive source chosen for playback.
using System;

namespace Lantedor.VideoSurveillance.Common
{
    public class PlaybackSourceSelection
    {
        public Guid Source { get; set; }

        public bool IsSelected { get; set; }
    }
}
