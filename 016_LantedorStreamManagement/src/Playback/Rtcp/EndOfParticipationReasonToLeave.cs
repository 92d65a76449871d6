namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// Defines the reasons to end the participation of a PlayBack source.
    /// </summary>
    public enum EndOfParticipationReasonToLeave : ushort
    {
        /// <summary>
        /// The request has been satisfied. Remember that BYE doesn't mean that the contribution in as stopped it just means that a node is not involved ina contribution anymore.
        /// </summary>
        RequestCompleted = 0,

        /// <summary>
        /// The end of sequence has been reached.
        /// </summary>
        SequenceCompleted = 1,

        /// <summary>
        /// The current playback mode is not supported by this device.
        /// </summary>
        UnsupportedPlaybackMode = 2,

        /// <summary>
        /// Unable to exceed the Maximum concurrent connection. Too many RTSP Connection has been detected.
        /// </summary>
        MaximumConcurrentConnectionReached = 3,

        /// <summary>
        /// The server, as request, closed the RTSP connection.
        /// </summary>
        ClosedByServer = 4,

        /// <summary>
        /// The source was deleted.
        /// </summary>
        SourceDeleted = 5,

        /// <summary>
        /// The connection was reset to make room for other sessions (bandwidth or session limits).
        /// </summary>
        ZoneManagerConnectionReset = 6,
    }
}
