// Stand-in for the RTSP/RTP streaming library (not available here): the path of a stream URL (see FusionStreamUriBuilder).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Net.Streaming
{
    public sealed class FusionStreamPath
    {
        public Guid CollectionId { get; set; }

        public Guid MediaType { get; set; }

        public Guid ElementaryId { get; set; }

        public StreamingMode StreamingMode { get; set; }

        public Version Version { get; set; }
    }
}
