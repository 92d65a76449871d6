// Stand-in for the framework's lock helpers (the framework assembly is not here): a reader-writer lock held for a using
// block.
using System;
using System.Threading;

namespace Lantedor
{
    public static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable ReadLock(this ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterReadLock();
            return new Releaser(readerWriterLock.ExitReadLock);
        }

        public static IDisposable WriteLock(this ReaderWriterLockSlim readerWriterLock)
        {
            readerWriterLock.EnterWriteLock();
            return new Releaser(readerWriterLock.ExitWriteLock);
        }

        private sealed class Releaser : IDisposable
        {
            private Action m_release;

            public Releaser(Action release)
            {
                m_release = release;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref m_release, null)?.Invoke();
            }
        }
    }
}
