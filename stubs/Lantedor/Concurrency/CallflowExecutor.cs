// Stand-in for the framework's call flows (the framework assembly is not here): runs call flows on thread-pool
// threads, no more than a given number at a time, and queues the others up to a limit.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantedor.Concurrency
{
    public class CallflowExecutor
    {
        private readonly object m_lock = new object();
        private readonly Queue<KeyValuePair<IEnumerator<IContinuation>, AsyncResult>> m_queue = new Queue<KeyValuePair<IEnumerator<IContinuation>, AsyncResult>>();
        private readonly int m_maximumConcurrency;
        private readonly int m_maximumQueueLength;
        private int m_running;

        public CallflowExecutor(int maximumConcurrency, int maximumQueueLength)
        {
            m_maximumConcurrency = Math.Max(1, maximumConcurrency);
            m_maximumQueueLength = maximumQueueLength;
        }

        public IAsyncResult BeginExecute(IEnumerator<IContinuation> flow, AsyncCallback callback, object state = null)
        {
            var ar = new AsyncResult(callback, state);
            lock (m_lock)
            {
                if (m_running >= m_maximumConcurrency)
                {
                    if (m_queue.Count >= m_maximumQueueLength)
                    {
                        throw new InvalidOperationException("Too many call flows are waiting to run.");
                    }
                    m_queue.Enqueue(new KeyValuePair<IEnumerator<IContinuation>, AsyncResult>(flow, ar));
                    return ar;
                }
                m_running++;
            }
            Start(flow, ar);
            return ar;
        }

        public object EndExecute(IAsyncResult ar)
        {
            return ((AsyncResult)ar).EndInvoke();
        }

        private void Start(IEnumerator<IContinuation> flow, AsyncResult ar)
        {
            ThreadPool.QueueUserWorkItem(_ => Callflow.Run(flow, (result, exception) =>
            {
                OnFlowEnded();
                ar.Complete(exception ?? result);
            }));
        }

        private void OnFlowEnded()
        {
            KeyValuePair<IEnumerator<IContinuation>, AsyncResult> next;
            lock (m_lock)
            {
                if (m_queue.Count == 0)
                {
                    m_running--;
                    return;
                }
                next = m_queue.Dequeue();
            }
            Start(next.Key, next.Value);
        }
    }
}
