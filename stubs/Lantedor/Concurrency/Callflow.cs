// Stand-in for the framework's call flows (the framework assembly is not here): runs an iterator of continuations as
// one asynchronous flow. Each yielded continuation decides when and on which thread the flow goes on; a yielded
// CallFlowReturn ends the flow with its value.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantedor.Concurrency
{
    public static class Callflow
    {
        /// <summary>
        /// Starts the flow at once, on this thread; the continuation returned waits for its end.
        /// </summary>
        public static CallFlowContinuation CreateContinuation(this IEnumerator<IContinuation> flow, bool waitForCompletion = false)
        {
            return new CallFlowContinuation(flow, waitForCompletion);
        }

        /// <summary>
        /// Starts the flow at once, on this thread; the continuation returned waits for its end, or fails with a
        /// TimeoutException after the given milliseconds (0 or less: no limit).
        /// </summary>
        public static CallFlowContinuation CreateContinuation(this IEnumerator<IContinuation> flow, int timeoutMilliseconds)
        {
            return new CallFlowContinuation(flow, timeoutMilliseconds);
        }

        /// <summary>
        /// Starts the flow at once, on this thread; the result's EndExecute returns the flow's result or throws what it
        /// threw.
        /// </summary>
        public static ICallFlowAsyncResult BeginInvoke(IEnumerator<IContinuation> flow, AsyncCallback callback, object state)
        {
            var ar = new CallFlowAsyncResult(callback, state);
            Run(flow, (result, exception) => ar.Complete(exception ?? result));
            return ar;
        }

        /// <summary>
        /// Starts the flow at once, on this thread, and calls back when it ends.
        /// </summary>
        public static IAsyncResult BeginExecuteNow(IEnumerator<IContinuation> flow, AsyncCallback callback, object state = null)
        {
            var ar = new AsyncResult(callback, state);
            Run(flow, (result, exception) => ar.Complete(exception ?? result));
            return ar;
        }

        /// <summary>
        /// Starts the flow on a thread-pool thread and calls back when it ends.
        /// </summary>
        public static IAsyncResult BeginExecute(IEnumerator<IContinuation> flow, AsyncCallback callback, object state = null)
        {
            var ar = new AsyncResult(callback, state);
            ThreadPool.QueueUserWorkItem(_ => Run(flow, (result, exception) => ar.Complete(exception ?? result)));
            return ar;
        }

        /// <summary>
        /// Returns the result of a flow started by BeginExecute or BeginExecuteNow, or throws what it threw.
        /// </summary>
        public static object EndExecute(this IAsyncResult ar)
        {
            return ((AsyncResult)ar).EndInvoke();
        }

        /// <summary>
        /// Runs the flow and blocks until it ends; do not call it on a thread the flow switches to.
        /// </summary>
        public static object ExecuteNow(IEnumerator<IContinuation> flow)
        {
            return EndExecute(BeginExecuteNow(flow, null));
        }

        /// <summary>
        /// A flow that starts all the given flows and ends when all have ended.
        /// </summary>
        public static IEnumerator<IContinuation> JoinCallflow(params IEnumerator<IContinuation>[] flows)
        {
            var continuations = new List<CallFlowContinuation>();
            foreach (IEnumerator<IContinuation> flow in flows)
            {
                continuations.Add(CreateContinuation(flow));
            }
            foreach (CallFlowContinuation continuation in continuations)
            {
                yield return continuation;
                continuation.EndContinuation();
            }
            yield return new CallFlowReturn();
        }

        internal static void Run(IEnumerator<IContinuation> flow, Action<object, Exception> completed)
        {
            while (true)
            {
                IContinuation continuation;
                try
                {
                    if (!flow.MoveNext())
                    {
                        flow.Dispose();
                        completed(null, null);
                        return;
                    }
                    continuation = flow.Current;
                }
                catch (Exception ex)
                {
                    completed(null, ex);
                    return;
                }

                if (continuation == null)
                {
                    continue;
                }
                if (continuation is CallFlowReturn callFlowReturn)
                {
                    flow.Dispose();
                    completed(callFlowReturn.Value, null);
                    return;
                }

                // 0: waiting, 1: went on at once (this loop goes on), 2: went on later (the resume runs the rest).
                int state = 0;
                continuation.Continue(() =>
                {
                    if (Interlocked.CompareExchange(ref state, 1, 0) != 0)
                    {
                        Run(flow, completed);
                    }
                });
                if (Interlocked.CompareExchange(ref state, 2, 0) == 0)
                {
                    return;
                }
            }
        }
    }
}
