// Stand-in for the framework's call flow locks (the framework assembly is not here): a reader-writer lock for call flows.
// Sessions are served in the order they asked: readers together, a writer alone; a waiting writer holds back the readers
// that come after it. Disposing the lock ends every waiting session with an error (see CallflowLockSession.ThrowIfError).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Concurrency
{
    public sealed class CallflowReaderWriterLock : IDisposable
    {
        private readonly object m_lock = new object();
        private readonly List<CallflowLockSession> m_holders = new List<CallflowLockSession>();
        private readonly LinkedList<CallflowLockSession> m_waiting = new LinkedList<CallflowLockSession>();
        private bool m_isDisposed;

        public CallflowLockSession CreateReadSession()
        {
            return new CallflowLockSession(this, false);
        }

        public CallflowLockSession CreateWriteSession()
        {
            return new CallflowLockSession(this, true);
        }

        public void Dispose()
        {
            List<CallflowLockSession> waiting;
            lock (m_lock)
            {
                if (m_isDisposed)
                {
                    return;
                }
                m_isDisposed = true;
                waiting = m_waiting.ToList();
                m_waiting.Clear();
            }
            foreach (CallflowLockSession session in waiting)
            {
                session.Fail(new ObjectDisposedException(nameof(CallflowReaderWriterLock)));
            }
        }

        internal void Request(CallflowLockSession session)
        {
            bool granted = false;
            bool disposed = false;
            lock (m_lock)
            {
                if (m_isDisposed)
                {
                    disposed = true;
                }
                else if (m_waiting.Count == 0 && CanEnter(session))
                {
                    m_holders.Add(session);
                    granted = true;
                }
                else
                {
                    m_waiting.AddLast(session);
                }
            }
            if (disposed)
            {
                session.Fail(new ObjectDisposedException(nameof(CallflowReaderWriterLock)));
            }
            else if (granted)
            {
                session.Grant();
            }
        }

        /// <summary>
        /// Releases a held session or drops a waiting one, then lets in whoever may enter next.
        /// </summary>
        internal void Leave(CallflowLockSession session)
        {
            var granted = new List<CallflowLockSession>();
            lock (m_lock)
            {
                if (!m_holders.Remove(session))
                {
                    m_waiting.Remove(session);
                }
                while (m_waiting.First != null && CanEnter(m_waiting.First.Value))
                {
                    CallflowLockSession next = m_waiting.First.Value;
                    m_waiting.RemoveFirst();
                    m_holders.Add(next);
                    granted.Add(next);
                }
            }
            foreach (CallflowLockSession next in granted)
            {
                next.Grant();
            }
        }

        private bool CanEnter(CallflowLockSession session)
        {
            return session.IsWrite ? m_holders.Count == 0 : m_holders.All(holder => !holder.IsWrite);
        }
    }
}
