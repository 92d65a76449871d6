// Stand-in for the framework's worker thread (the framework assembly is not here): runs work off the calling thread and
// lets the caller await it.
using System;
using System.Threading.Tasks;

namespace Lantedor.Threading.Tasks
{
    public class TaskWorkerThread
    {
        public Task ExecuteAsync(Action action)
        {
            return Task.Run(action);
        }
    }
}
