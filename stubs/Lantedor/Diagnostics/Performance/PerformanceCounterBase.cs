// Stand-in for the framework's performance counters (the framework assembly is not here; Windows performance counters
// are not either): a counter of this process, named by its category and
// name; counters opened under the same names share their value.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Lantedor.Diagnostics.Performance
{
    public abstract class PerformanceCounterBase : IDisposable
    {
        private static readonly ConcurrentDictionary<string, StrongBox> s_values = new ConcurrentDictionary<string, StrongBox>();

        private StrongBox m_value;

        internal void Bind(string category, string name)
        {
            Category = category;
            Name = name;
            m_value = s_values.GetOrAdd(category + "\\" + name, key => new StrongBox());
        }

        public string Category { get; private set; }

        public string Name { get; private set; }

        public long RawValue
        {
            get { return Interlocked.Read(ref Value.Value); }
            set { Interlocked.Exchange(ref Value.Value, value); }
        }

        public long Increment()
        {
            return Interlocked.Increment(ref Value.Value);
        }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// True once the counter was opened, until it is disposed.
        /// </summary>
        public bool IsOpened => m_value != null && !IsDisposed;

        public void Dispose()
        {
            IsDisposed = true;
        }

        private StrongBox Value
        {
            get
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(Category + "\\" + Name);
                }
                return m_value ?? throw new InvalidOperationException("The counter was not opened.");
            }
        }

        private sealed class StrongBox
        {
            public long Value;
        }
    }
}
