// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): a counter of events per second.
namespace Lantedor.Diagnostics.Performance
{
    public class RateOfCountsPerSecondPerformanceCounter : PerformanceCounterBase
    {
    }
}
