// Stand-in for the media library (not available here): the header of an archived frame.
using System;

namespace Lantedor.Video.IO
{
    public sealed class ArchiveFrameHeader
    {
        public DateTime StartTime { get; set; }

        public CommonArchiveData Option { get; set; }

        public uint FrameSize { get; set; }
    }
}
