// Stand-in for the framework's thread diagnostics (the framework assembly is not here): remembers the thread that
// created the diagnostic session (the main thread) and when.
using System;
using System.Threading;

namespace Lantedor.Threading
{
    public static class ThreadDiagnostic
    {
        public static int MainThreadId { get; private set; }

        public static DateTime SessionStart { get; private set; }

        public static void CreateSession()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            SessionStart = DateTime.UtcNow;
        }
    }
}
