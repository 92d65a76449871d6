using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.StreamManagement.Playback.Cache
{
    /// <summary>
    /// Base class for verbose lock, which prints a message when the lock has been acquired or released. Dispose to release the lock.
    /// This class is used to debug contention in the caching mechanism.
    /// </summary>
    internal abstract class VerboseLock : Disposable
    {
        private readonly ILogger m_logger;
        private readonly string m_usage;
        private readonly string m_lockKind;

        protected abstract IContinuation CreateLockContinuation();

        /// <summary>
        /// A performant way of testing for lock failure.
        /// </summary>
        public abstract void ThrowIfError();

        /// <summary>
        /// lockKind only labels the acquire trace, for example "common", "read" or "write".
        /// </summary>
        protected VerboseLock(ILogger logger, string usage, string lockKind)
        {
            m_logger = logger;
            m_usage = usage;
            m_lockKind = lockKind;
        }

        /// <summary>
        /// The release trace is written after the derived class has released its lock, because
        /// derived OnDispose calls this first.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
            if (m_logger.IsPerformanceEnabled)
            {
                m_logger.TracePerformance("    - {0} -          released", m_usage);
            }
        }

        /// <summary>
        /// The second argument to CreateContinuation is passed as true; the acquired trace follows
        /// only once the lock continuation completes.
        /// </summary>
        public ContinuationBase Lock()
        {
            return Callflow.CreateContinuation(LockCallflow(), true);
        }

        private IEnumerator<IContinuation> LockCallflow()
        {
            if (m_logger.IsPerformanceEnabled)
            {
                m_logger.TracePerformance("Acquiring {0} lock - {1} - ", m_lockKind, m_usage);
            }
            // Suspends the callflow until the derived lock is granted.
            yield return CreateLockContinuation();
            if (m_logger.IsPerformanceEnabled)
            {
                m_logger.TracePerformance("    - {0} - acquired", m_usage);
            }
        }
    }

    /// <summary>
    /// Represents a common callflow lock
    /// </summary>
    internal class VerboseCallflowLock : VerboseLock
    {
        private readonly CallflowLock m_callflowLock;
        private readonly IDisposable m_usingLock;

        public VerboseCallflowLock(CallflowLock callflowLock, ILogger logger, string usage)
            : base(logger, usage, "common")
        {
            m_callflowLock = callflowLock;
            // The lock handle is taken in the constructor, before Lock() is awaited; disposing
            // releases it.
            m_usingLock = m_callflowLock.Lock;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            m_usingLock.Dispose();
        }

        protected override IContinuation CreateLockContinuation()
        {
            // Waits only while the lock is held by someone else.
            return m_callflowLock.WaitIfLocked();
        }

        public override void ThrowIfError()
        {
            // No error here - we either wait for tokens to be available or we don't.
        }
    }

    /// <summary>
    /// Represents a callflow lock session
    /// </summary>
    internal class VerboseCallflowLockSession : VerboseLock
    {
        private readonly CallflowLockSession m_lockSession;

        /// <summary>
        /// isWriteLock only selects the label in the trace output.
        /// </summary>
        public VerboseCallflowLockSession(CallflowLockSession lockSession, ILogger logger, string usage, bool isWriteLock = false)
            : base(logger, usage, isWriteLock ? "write" : "read")
        {
            m_lockSession = lockSession;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            m_lockSession.Dispose();
        }

        protected override IContinuation CreateLockContinuation()
        {
            return m_lockSession.Lock();
        }

        public override void ThrowIfError()
        {
            // Callers should check this after Lock() completes; a session may finish without
            // actually holding the lock.
            m_lockSession.ThrowIfError();
        }
    }
}
