namespace Lantedor.QuickSync
{
    /// <summary>
    /// What a decode call ended with.
    /// </summary>
    public enum DecodeFrameResult
    {
        /// <summary>The data given was decoded; frames may have come out.</summary>
        Success = 0,

        /// <summary>The decoder needs more data before it gives a frame.</summary>
        MoreDataRequested = 1,
    }
}
