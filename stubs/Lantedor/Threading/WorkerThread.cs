// Stand-in for the framework's worker thread (the framework assembly is not here): one background thread that runs the
// work posted to it, in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Lantedor.Threading
{
    public class WorkerThread : IDisposable
    {
        private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        private readonly Thread m_thread;

        public WorkerThread(string name)
        {
            Name = name;
            m_thread = new Thread(Run) { Name = name, IsBackground = true };
            m_thread.Start();
        }

        public string Name { get; }

        public bool IsCurrentThread => Thread.CurrentThread == m_thread;

        public void Post(Action action)
        {
            m_queue.Add(action);
        }

        public void Dispose()
        {
            m_queue.CompleteAdding();
        }

        private void Run()
        {
            foreach (Action action in m_queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError("{0}: {1}", Name, ex);
                }
            }
        }
    }
}
