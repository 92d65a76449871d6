// Stand-in for the framework's handles (the framework assembly is not here): one hold on a shared object, released once.
using System;
using System.Threading;

namespace Lantedor
{
    public sealed class Handle<T> : IDisposable where T : class
    {
        private readonly HandleStore<T> m_store;
        private int m_isReleased;

        internal Handle(HandleStore<T> store, string allocationTrace)
        {
            m_store = store;
            AllocationTrace = allocationTrace;
        }

        public T Value => m_store.Owner;

        /// <summary>
        /// Where the handle was taken, when its store tracks allocations; null otherwise.
        /// </summary>
        public string AllocationTrace { get; }

        public void Release()
        {
            Release(null);
        }

        /// <summary>
        /// Gives the hold back; a second release of the same handle does nothing.
        /// </summary>
        public void Release(string reason)
        {
            if (Interlocked.Exchange(ref m_isReleased, 1) == 0)
            {
                m_store.OnReleased(this, reason);
            }
        }

        public void Dispose()
        {
            Release();
        }

        public override string ToString()
        {
            return Value?.ToString() ?? "<null>";
        }
    }
}
