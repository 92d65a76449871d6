// Stand-in for the framework's memory profiler (the framework assembly is not here): counts the live instances of each
// type that registers itself, to find leaks.
using System;
using System.Collections.Concurrent;

namespace Lantedor.Diagnostics
{
    public static class MemoryProfiler
    {
        static readonly ConcurrentDictionary<Type, int> s_instances = new ConcurrentDictionary<Type, int>();

        public static void AddInstance(object instance)
        {
            s_instances.AddOrUpdate(instance.GetType(), 1, (type, count) => count + 1);
        }

        public static void RemoveInstance(object instance)
        {
            s_instances.AddOrUpdate(instance.GetType(), 0, (type, count) => Math.Max(0, count - 1));
        }
    }
}
