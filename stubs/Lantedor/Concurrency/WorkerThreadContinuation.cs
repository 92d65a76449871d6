// Stand-in for the framework's call flows (the framework assembly is not here): goes on with the flow on a worker thread.
using System;
using Lantedor.Threading;

namespace Lantedor.Concurrency
{
    public sealed class WorkerThreadContinuation : IContinuation
    {
        private readonly WorkerThread m_thread;

        private WorkerThreadContinuation(WorkerThread thread)
        {
            m_thread = thread ?? throw new ArgumentNullException(nameof(thread));
        }

        public static WorkerThreadContinuation Switch(WorkerThread thread)
        {
            return new WorkerThreadContinuation(thread);
        }

        public void Continue(Action resume)
        {
            if (m_thread.IsCurrentThread)
            {
                resume();
            }
            else
            {
                m_thread.Post(resume);
            }
        }
    }
}
