namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// List of sequence source type. A sequence can be released by the archiver or streamed by the unit from FIFO.
    /// </summary>
    public enum SequenceSourceType
    {
        /// <summary>
        /// Undefined type.
        /// </summary>
        Undefined,

        /// <summary>
        /// The Sequence was released by the archiver.
        /// </summary>
        Archiver,

        /// <summary>
        /// The sequence is streamed from the unit's FIFO.
        /// </summary>
        Unit
    }
}
