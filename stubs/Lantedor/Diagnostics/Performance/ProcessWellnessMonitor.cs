// Stand-in for the framework's process wellness monitor (not available here): once per process, starts a
// timer that logs the process's memory and thread count every minute under the monitored name.
using System;
using System.Diagnostics;
using System.Threading;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Diagnostics.Performance
{
    public static class ProcessWellnessMonitor
    {
        static readonly object s_lock = new object();
        static Timer s_timer;

        public static void EnsureInitialized(string name)
        {
            lock (s_lock)
            {
                if (s_timer != null)
                {
                    return;
                }
                ILogger logger = GlobalLogManager.GetClassLogger(typeof(ProcessWellnessMonitor));
                s_timer = new Timer(_ =>
                {
                    using (Process process = Process.GetCurrentProcess())
                    {
                        logger.TraceInformation("{0}: working set {1} bytes, {2} threads", name, process.WorkingSet64, process.Threads.Count);
                    }
                }, null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
            }
        }
    }
}
