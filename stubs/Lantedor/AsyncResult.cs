// Stand-in for the framework's asynchronous result (the framework assembly is not here): an IAsyncResult that its
// creator completes with a value or an exception, calling back the caller.
using System;
using System.Threading;

namespace Lantedor
{
    public class AsyncResult : IAsyncResult
    {
        private readonly AsyncCallback m_callback;
        private readonly object m_lock = new object();
        private ManualResetEvent m_waitHandle;
        private bool m_isCompleted;

        /// <summary>
        /// A result nobody is called back for, that its owner completes.
        /// </summary>
        public AsyncResult()
            : this(null, null)
        {
        }

        public AsyncResult(AsyncCallback callback, object state)
        {
            m_callback = callback;
            AsyncState = state;
        }

        public object AsyncState { get; }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (m_lock)
                {
                    if (m_waitHandle == null)
                    {
                        m_waitHandle = new ManualResetEvent(m_isCompleted);
                    }
                    return m_waitHandle;
                }
            }
        }

        public bool CompletedSynchronously { get; private set; }

        public bool IsCompleted
        {
            get { lock (m_lock) { return m_isCompleted; } }
        }

        /// <summary>
        /// The value the result was completed with (null when it was completed with an exception).
        /// </summary>
        public object Result { get; private set; }

        public Exception Exception { get; private set; }

        public void Complete()
        {
            Complete(null);
        }

        /// <summary>
        /// Completes the operation: an exception is kept for EndInvoke to throw, any other value is its result.
        /// </summary>
        public void Complete(object result)
        {
            Complete(result, false);
        }

        public void Complete(object result, bool completedSynchronously)
        {
            lock (m_lock)
            {
                if (m_isCompleted)
                {
                    return;
                }
                if (result is Exception exception)
                {
                    Exception = exception;
                }
                else
                {
                    Result = result;
                }
                CompletedSynchronously = completedSynchronously;
                m_isCompleted = true;
                m_waitHandle?.Set();
            }
            m_callback?.Invoke(this);
        }

        /// <summary>
        /// Waits for the operation, then returns its result or throws its exception.
        /// </summary>
        public object EndInvoke()
        {
            if (!IsCompleted)
            {
                AsyncWaitHandle.WaitOne();
            }
            if (Exception != null)
            {
                throw Exception;
            }
            return Result;
        }
    }
}
