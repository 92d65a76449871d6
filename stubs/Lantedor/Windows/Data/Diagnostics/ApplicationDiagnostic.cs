// Stand-in for the framework's application diagnostics (the framework assembly is not here): traces written as
// warnings of the application's log.
using System;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.Windows.Data.Diagnostics
{
    public static class ApplicationDiagnostic
    {
        static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(ApplicationDiagnostic));

        public static void Trace(string message, Exception exception)
        {
            s_logger.TraceWarning(exception, "{0}", message);
        }

        public static void Trace(string message)
        {
            s_logger.TraceInformation("{0}", message);
        }

        public static void TraceFormat(string format, params object[] args)
        {
            s_logger.TraceInformation(format, args);
        }

        [ThreadStatic]
        static System.Collections.Generic.Stack<System.Diagnostics.Stopwatch> s_scopes;

        /// <summary>
        /// Starts a timed scope of the application's start (nested scopes are indented); ExitScope ends it.
        /// </summary>
        public static void EnterScope(string name)
        {
            s_scopes = s_scopes ?? new System.Collections.Generic.Stack<System.Diagnostics.Stopwatch>();
            s_logger.TraceInformation("{0}> {1}", new string(' ', s_scopes.Count * 2), name);
            s_scopes.Push(System.Diagnostics.Stopwatch.StartNew());
        }

        public static void ExitScope()
        {
            if (s_scopes != null && s_scopes.Count > 0)
            {
                System.Diagnostics.Stopwatch timer = s_scopes.Pop();
                s_logger.TraceInformation("{0}< {1} ms", new string(' ', s_scopes.Count * 2), timer.ElapsedMilliseconds);
            }
        }
    }
}
