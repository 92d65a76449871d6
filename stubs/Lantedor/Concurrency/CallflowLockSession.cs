// Stand-in for the framework's call flow locks (the framework assembly is not here): one read or write session on a
// CallflowReaderWriterLock. Lock() waits for the session's turn; Dispose releases it (or leaves the queue).
using System;
using System.Runtime.ExceptionServices;

namespace Lantedor.Concurrency
{
    public sealed class CallflowLockSession : IDisposable
    {
        private readonly object m_sync = new object();
        private readonly CallflowReaderWriterLock m_owner;
        private Action m_resume;
        private bool m_isRequested;
        private bool m_isDone;
        private bool m_isDisposed;
        private ExceptionDispatchInfo m_error;

        internal CallflowLockSession(CallflowReaderWriterLock owner, bool isWrite)
        {
            m_owner = owner;
            IsWrite = isWrite;
        }

        public bool IsWrite { get; }

        /// <summary>
        /// Asks for the lock; the continuation goes on when it is held, or when the lock was disposed first.
        /// </summary>
        public IContinuation Lock()
        {
            lock (m_sync)
            {
                if (m_isDisposed)
                {
                    throw new ObjectDisposedException(nameof(CallflowLockSession));
                }
                if (!m_isRequested)
                {
                    m_isRequested = true;
                }
                else
                {
                    return new Waiter(this);
                }
            }
            m_owner.Request(this);
            return new Waiter(this);
        }

        /// <summary>
        /// Throws when the session ended without holding the lock (the lock was disposed).
        /// </summary>
        public void ThrowIfError()
        {
            m_error?.Throw();
        }

        public void Dispose()
        {
            bool requested;
            lock (m_sync)
            {
                if (m_isDisposed)
                {
                    return;
                }
                m_isDisposed = true;
                requested = m_isRequested;
            }
            if (requested)
            {
                m_owner.Leave(this);
            }
        }

        internal void Grant()
        {
            Complete(null);
        }

        internal void Fail(Exception error)
        {
            Complete(ExceptionDispatchInfo.Capture(error));
        }

        private void Complete(ExceptionDispatchInfo error)
        {
            Action resume;
            lock (m_sync)
            {
                if (m_isDone)
                {
                    return;
                }
                m_isDone = true;
                m_error = error;
                resume = m_resume;
                m_resume = null;
            }
            resume?.Invoke();
        }

        private void Wait(Action resume)
        {
            lock (m_sync)
            {
                if (!m_isDone)
                {
                    m_resume = resume;
                    return;
                }
            }
            resume();
        }

        private sealed class Waiter : IContinuation
        {
            private readonly CallflowLockSession m_session;

            public Waiter(CallflowLockSession session)
            {
                m_session = session;
            }

            public void Continue(Action resume)
            {
                m_session.Wait(resume);
            }
        }
    }
}
