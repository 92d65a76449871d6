namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// Application defined messages for Lantedor library.
    /// <para>
    /// These messages are sent through RTCP
    /// </para>
    /// </summary>
    public static class RtcpApplicationDefined
    {
        /// <summary>
        /// Gets or sets Name of application
        /// </summary>
        public static string Name = "GNTC";

        /// <summary>
        /// Application defined message subtype for Lantedor messages
        /// </summary>
        public enum SubType
        {
            /// <summary>
            /// Sent whenever the archiver playback is not available
            /// </summary>
            UnitPlaybackUnavailable = 1,

            /// <summary>
            /// Playback state sent from explicit expression of interest
            /// </summary>
            PlaybackStateUpdate = 2,

            /// <summary>
            /// Used to send the latest blocked cameras down from archiver to player
            /// </summary>
            BlockCameraUpdate = 3,

            /// <summary>
            /// Signals from the current master that the player lost "mastership"
            /// </summary>
            LostMastership = 4
        }
    }
}
