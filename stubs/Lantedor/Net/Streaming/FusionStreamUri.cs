// Stand-in for the RTSP/RTP streaming library (not available here): the parts of a stream URL (see FusionStreamUriBuilder).
namespace Lantedor.Net.Streaming
{
    public sealed class FusionStreamUri
    {
        public FusionStreamUri(string streamOwner, FusionStreamPath path)
        {
            StreamOwner = streamOwner;
            Path = path;
        }

        /// <summary>
        /// The server that serves the stream (host and port of the URL).
        /// </summary>
        public string StreamOwner { get; }

        public FusionStreamPath Path { get; }
    }
}
