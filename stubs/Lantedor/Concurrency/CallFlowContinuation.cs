// Stand-in for the framework's call flows (the framework assembly is not here): a call flow started by
// Callflow.CreateContinuation. Yielding it waits for the flow's end; EndContinuation then throws what the flow threw.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Lantedor.Concurrency
{
    public sealed class CallFlowContinuation : ContinuationBase
    {
        private readonly object m_lock = new object();
        private readonly ManualResetEventSlim m_completed = new ManualResetEventSlim(false);
        private Action m_resume;
        private ExceptionDispatchInfo m_exception;

        internal CallFlowContinuation(IEnumerator<IContinuation> flow, bool waitForCompletion)
        {
            WaitForCompletion = waitForCompletion;
            Callflow.Run(flow, OnCompleted);
        }

        /// <summary>
        /// A flow that ends with a TimeoutException when it has not ended within the given milliseconds (0 or less: no
        /// limit); what the flow gives later is dropped.
        /// </summary>
        internal CallFlowContinuation(IEnumerator<IContinuation> flow, int timeoutMilliseconds)
        {
            WaitForCompletion = true;
            Timer timer = null;
            if (timeoutMilliseconds > 0)
            {
                timer = new Timer(_ => OnCompleted(null, new TimeoutException("The call flow did not end within " + timeoutMilliseconds + " ms.")),
                    null, timeoutMilliseconds, Timeout.Infinite);
            }
            Callflow.Run(flow, (result, exception) =>
            {
                timer?.Dispose();
                OnCompleted(result, exception);
            });
        }

        /// <summary>
        /// When set, EndContinuation called before the flow ends waits for it instead of failing.
        /// </summary>
        public bool WaitForCompletion { get; }

        public bool IsCompleted => m_completed.IsSet;

        /// <summary>
        /// The value of the flow's CallFlowReturn.
        /// </summary>
        public object Result { get; private set; }

        public Exception Exception => m_exception?.SourceException;

        public override void Continue(Action resume)
        {
            lock (m_lock)
            {
                if (!m_completed.IsSet)
                {
                    m_resume = resume;
                    return;
                }
            }
            resume();
        }

        public object EndContinuation()
        {
            if (!m_completed.IsSet)
            {
                if (!WaitForCompletion)
                {
                    throw new InvalidOperationException("The call flow has not ended yet.");
                }
                m_completed.Wait();
            }
            m_exception?.Throw();
            return Result;
        }

        private void OnCompleted(object result, Exception exception)
        {
            Action resume;
            lock (m_lock)
            {
                if (m_completed.IsSet)
                {
                    return;
                }
                Result = result;
                m_exception = exception != null ? ExceptionDispatchInfo.Capture(exception) : null;
                m_completed.Set();
                resume = m_resume;
                m_resume = null;
            }
            resume?.Invoke();
        }
    }
}
