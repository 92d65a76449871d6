// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): a counter of the average time an operation takes.
namespace Lantedor.Diagnostics.Performance
{
    public class AverageTimer32PerformanceCounter : PerformanceCounterBase
    {
    }
}
