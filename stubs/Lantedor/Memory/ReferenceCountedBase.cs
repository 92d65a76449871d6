// Stand-in for the framework's reference-counted object (the framework assembly is not here): starts with one
// reference; the release of the last one cleans up.
using System;
using System.Threading;

namespace Lantedor.Memory
{
    public abstract class ReferenceCountedBase : IDisposable
    {
        private int m_references = 1;

        ~ReferenceCountedBase()
        {
            if (!Disposed)
            {
                Disposed = true;
                Cleanup(false);
            }
        }

        public bool Disposed { get; private set; }

        public void AddRef()
        {
            if (Interlocked.Increment(ref m_references) <= 1)
            {
                Interlocked.Decrement(ref m_references);
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        public void Release()
        {
            int references = Interlocked.Decrement(ref m_references);
            if (references == 0)
            {
                Disposed = true;
                Cleanup(true);
                GC.SuppressFinalize(this);
            }
            else if (references < 0)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        public void Dispose()
        {
            Release();
        }

        protected abstract void Cleanup(bool disposing);
    }
}
