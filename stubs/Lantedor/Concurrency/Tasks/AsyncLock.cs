// Stand-in for the framework's task lock (the framework assembly is not here): a lock awaited by tasks, held until the
// returned object is disposed.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Concurrency.Tasks
{
    public sealed class AsyncLock : IDisposable
    {
        private readonly SemaphoreSlim m_semaphore = new SemaphoreSlim(1, 1);

        public async Task<IDisposable> LockAsync()
        {
            await m_semaphore.WaitAsync().ConfigureAwait(false);
            return new Releaser(m_semaphore);
        }

        public void Dispose()
        {
            m_semaphore.Dispose();
        }

        private sealed class Releaser : IDisposable
        {
            private SemaphoreSlim m_semaphore;

            public Releaser(SemaphoreSlim semaphore)
            {
                m_semaphore = semaphore;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref m_semaphore, null)?.Release();
            }
        }
    }
}
