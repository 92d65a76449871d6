// Stand-in for the framework's debug console (the framework assembly is not here): the text a debug method writes for the
// console (per thread), and the logs the console switches on.
using System;
using System.Text;
using Lantedor.Diagnostics.Logging.Core;

namespace Lantedor
{
    public static class DebugMethodContext
    {
        [ThreadStatic]
        private static StringBuilder s_output;

        /// <summary>
        /// The text of the debug method running on this thread.
        /// </summary>
        public static StringBuilder Output => s_output ?? (s_output = new StringBuilder());

        public static void SubscribeLogger(LogSeverity severities, string loggerName)
        {
            Logger.Subscribe(severities, loggerName);
        }

        public static void UnsubscribeLogger(LogSeverity severities, string loggerName)
        {
            Logger.Unsubscribe(severities, loggerName);
        }
    }
}
