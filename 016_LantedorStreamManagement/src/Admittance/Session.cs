namespace Lantedor.StreamManagement.Admittance
{
    using System;
    using Lantedor.Net.Streaming.Rtsp;
    using Lantedor.Net.Streaming.Rtsp.Header;
    using Lantedor.Net.Streaming.Rtsp.Server;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// A stream session as the admittance agent sees it: what it streams, the RTSP request that
    /// opened it, the connection it runs on, and who asked for it.
    /// </summary>
    public class Session
    {
        /// <summary>
        /// Creates a session; its playback instance comes from the request's
        /// X-PlaybackSessionIdentifier header, and a session without one is an instance of its own.
        /// </summary>
        public Session(string id, StreamingMode streamingMode, RtspMessageReceivedEventArgs args, IRtspServerCallback rtspServerSession, bool sourceAndDestinationInSameSubnet = false)
        {
            Id = id;
            StreamingMode = streamingMode;
            Args = args;
            RtspServerSession = rtspServerSession;
            SourceAndDestinationInSameSubnet = sourceAndDestinationInSameSubnet;

            var header = args?.Message?.Header.GetHeaderField("X-PlaybackSessionIdentifier");
            PlaybackSessionId = PlaybackInstanceToken.Deserialize(header?.Value) ?? new PlaybackInstanceToken();
        }

        public string Id { get; }

        public StreamingMode StreamingMode { get; }

        public RtspMessageReceivedEventArgs Args { get; }

        public IRtspServerCallback RtspServerSession { get; }

        public bool SourceAndDestinationInSameSubnet { get; }

        public PlaybackInstanceToken PlaybackSessionId { get; }

        /// <summary>
        /// Set once the client asked to play.
        /// </summary>
        public bool PlayRequested { get; set; }

        public string UserName { get; set; }

        public Guid UserId { get; set; }

        public byte? ViewLevel { get; set; }
    }
}
