// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): the category and name of a counter, which opens it.
namespace Lantedor.Diagnostics.Performance
{
    public sealed class PerformanceCounterDefinition
    {
        public PerformanceCounterDefinition(string category, string name)
        {
            Category = category;
            Name = name;
        }

        public string Category { get; }

        public string Name { get; }

        public T Open<T>() where T : PerformanceCounterBase, new()
        {
            var counter = new T();
            counter.Bind(Category, Name);
            return counter;
        }
    }
}
