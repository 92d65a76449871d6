// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): a counter that holds a number of items.
namespace Lantedor.Diagnostics.Performance
{
    public class NumberOfPerformanceCounter : PerformanceCounterBase
    {
    }
}
