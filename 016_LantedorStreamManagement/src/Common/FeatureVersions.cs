using System;

namespace Lantedor.StreamManagement.Common
{
    /// <summary>
    /// Defines the different features supported.
    /// </summary>
    public static class FeatureVersions
    {
        /// <summary>
        /// Defines the current version.
        /// </summary>
        public static readonly Version Current = Lantedor.Net.Streaming.Rtsp.RtspConnection.CurrentRtspVersion;

        /// <summary>
        /// Defines the support of stream encryption
        /// </summary>
        public static readonly Version StreamEncryption = new Version(5, 4);

        /// <summary>
        /// Defines the support of N-Stream
        /// </summary>
        public static readonly Version NStream = new Version(5, 3);

        /// <summary>
        /// Defines the support of archive transfer.
        /// </summary>
        public static readonly Version ArchiveTransfer = new Version(5, 3);

        /// <summary>
        /// Defines the support of optimized playback resume.
        /// </summary>
        public static readonly Version PlaybackOptimizedResume = new Version(5, 3);

        /// <summary>
        /// Defines the support of camera blocking.
        /// </summary>
        public static readonly Version CameraBlocking = new Version(5, 2);


        /// <summary>
        /// Defines the additional stream usage required for the Edge or offline reverse playback support.
        /// </summary>
        public static readonly Version EdgePlaybackMultiStreamUsage = new Version(5, 4);

        /// <summary>
        /// Defines the support of frame chunk playback.
        /// </summary>
        public static readonly Version FrameChunkPlayback = new Version(5, 5);

        /// <summary>
        /// Defines the camera unit replacement support.
        /// </summary>
        public static readonly Version UnitReplacementOrigin = new Version(5, 5);
    }
}
