// Stand-in for the framework's work scheduler (the framework assembly is not here): runs work on the thread pool after a delay.
using System;
using System.Threading.Tasks;

namespace Lantedor.Threading
{
    public static class GlobalWorkScheduler
    {
        /// <summary>
        /// Runs the work on the thread pool once the delay (in milliseconds) has passed.
        /// </summary>
        public static Task QueueWorkItem(Action work, int delay)
        {
            return Task.Delay(Math.Max(delay, 0)).ContinueWith(t => work(), TaskScheduler.Default);
        }
    }
}
