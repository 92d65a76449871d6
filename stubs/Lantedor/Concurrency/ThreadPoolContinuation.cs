// Stand-in for the framework's call flows (the framework assembly is not here): goes on with the flow on a thread-pool thread.
using System;
using System.Threading;

namespace Lantedor.Concurrency
{
    public sealed class ThreadPoolContinuation : IContinuation
    {
        public static ThreadPoolContinuation Switch()
        {
            return new ThreadPoolContinuation();
        }

        public void Continue(Action resume)
        {
            ThreadPool.QueueUserWorkItem(_ => resume());
        }
    }
}
