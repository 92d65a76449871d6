namespace Lantedor.QuickSync
{
    /// <summary>
    /// How much the decoder may buffer: more asynchronous depth gives throughput, less gives latency.
    /// </summary>
    public enum PerformanceMode
    {
        LowLatency = 0,
        Balanced = 1,
        HighThroughput = 2,
    }
}
