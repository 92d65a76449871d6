namespace Lantedor.StreamManagement.Playback
{
    /// <summary>
    /// Search mode for archiver query.
    /// </summary>
    public enum ArchiverSearchType
    {
        /// <summary>
        ///  The search by event time mode.
        /// </summary>
        Event, // Query by event time.

        /// <summary>
        ///  The sequence search mode.
        /// </summary>
        Sequence, // Query by sequence.

        /// <summary>
        ///  The video file mode.
        /// </summary>
        VideoFile, // Query by video file.

        /// <summary>
        ///  The search by source mode.
        /// </summary>
        Source, // Query by source.
    }
}
