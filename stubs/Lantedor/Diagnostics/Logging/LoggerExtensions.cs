// Stand-in for the framework's logging API (not available here): the short forms of the warning calls.
using System;

namespace Lantedor.Diagnostics.Logging
{
    public static class LoggerExtensions
    {
        public static void TraceWarning(this ILogger logger, string message)
        {
            logger.TraceWarning(message, new object[0]);
        }

        public static void TraceWarning(this ILogger logger, Exception exception, string message)
        {
            logger.TraceWarning(exception, message, new object[0]);
        }

        /// <summary>
        /// Logs an exception as an error, with its message as the text.
        /// </summary>
        public static void TraceError(this ILogger logger, Exception exception)
        {
            logger.TraceError(exception, "{0}", exception.Message);
        }

        /// <summary>
        /// Logs an exception as an error, with a text.
        /// </summary>
        public static void TraceError(this ILogger logger, Exception exception, string message)
        {
            logger.TraceError(exception, "{0}", message);
        }
    }
}
