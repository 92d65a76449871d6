namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Search comparison
    /// </summary>
    public enum SearchComparison
    {
        /// <summary>
        /// Invalid
        /// </summary>
        Invalid,
        /// <summary>
        /// Equal
        /// </summary>
        Equal,
        /// <summary>
        /// Less
        /// </summary>
        Less,
        /// <summary>
        /// Greater
        /// </summary>
        Greater,
    };
}
