namespace Lantedor.StreamManagement.Playback.Data
{
    using System;

    /// <summary>
    /// List of flags that are or'd together to create a filter to exclude sequences from a video.
    /// A sequence in a video means a section of the video where a particular event or condition occurred together with some extra footage before and after.
    /// </summary>
    [Flags]
    public enum SequenceFilterFlags : uint
    {
        /// <summary>
        /// No flag types.
        /// </summary>
        None = 0,

        /// <summary>
        /// Alarm.
        /// </summary>
        Alarm = 1 << 0,

        /// <summary>
        /// Input Trigger.
        /// </summary>
        InputTrigger = 1 << 1,

        /// <summary>
        /// Video Analytics Event.
        /// </summary>
        VideoAnalyticsEvent = 1 << 2,

        /// <summary>
        /// Motion.
        /// </summary>
        Motion = 1 << 3,

        /// <summary>
        /// Bookmarks.
        /// </summary>
        Bookmarks = 1 << 4,

        /// <summary>
        /// Camera Protection event.
        /// </summary>
        ProtectedVideos = 1 << 5,

        /// <summary>
        /// All event flag types except protected videos.
        /// </summary>
        HasEventFlag = Alarm | InputTrigger | VideoAnalyticsEvent | Motion | Bookmarks,

        /// <summary>
        /// All flag types.
        /// </summary>
        All = 0xFFFFFFFF
    };
}
