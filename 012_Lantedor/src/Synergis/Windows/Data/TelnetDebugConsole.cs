/*
 * Routes trace, info, warning and error messages. Each message first goes to a logger obtained for
 * its category and then, for info, warning and error, to the Windows event log with the process
 * name in front. Overloads without a category use the "general" category. CreateLogger as shown
 * returns null, so the null-conditional trace calls are skipped and the event-log write is the
 * step that takes effect. GetLogger instead looks the category up in the shared LoggerCollection.
 */
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.DeadCodeDebug;
using System.Reflection;
using System;
using System.Diagnostics;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>
    /// Telnet interface for debugging purposes.
    /// </summary>
    public class TelnetDebugConsole : Net.TelnetDebugConsole
    {
        /// <summary>
        /// The default logger is the general logger.
        /// </summary>
        public new const string DefaultLogger = "general";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="szAppName">The application name can be as simple as the executable name without extension.</param>
        /// <param name="szCommand">Command must be the fully qualified path of the console executable.</param>
        public TelnetDebugConsole(string szAppName, string szCommand)
            : base(szAppName, Assembly.GetExecutingAssembly().CodeBase, szCommand)
        {
            // Requests a logger for the general category at construction; the result is discarded.
            CreateLogger(DefaultLogger);
        }

        /// <summary>
        /// Creates a logger to be used by the program.
        /// </summary>
        /// <param name="category">The name by which a particular logger can be accessed.</param>
        /// <remarks>
        /// Specifying the logger name in the categories parameter of LogEntry passes log requests to a specific logger.
        /// If you have not defined the TelnetTraceListener for the specified logger name, the EntLib Logging Application Block
        /// adds messages to the default logger.
        /// When this method is called in Release mode, it has no effect.
        /// </remarks>
        public static DeadCodeLogger CreateLogger(string category, object source)
        {
            return null;
        }

        /// <summary>
        /// Creates a logger to be used by the program.
        /// </summary>
        /// <param name="category">The name by which a particular logger can be accessed.</param>
        /// <remarks>
        /// Specifying the logger name in the categories parameter of LogEntry passes log requests to a specific logger.
        /// If you have not defined the TelnetTraceListener for the specified logger name, the EntLib Logging Application Block
        /// adds messages to the default logger.
        /// When this method is called in Release mode, it has no effect.
        /// </remarks>
        public static DeadCodeLogger CreateLogger(string category)
        {
            // Passes a fresh object as the source; the two-argument overload ignores both
            // arguments.
            return CreateLogger(category, new object());
        }

        /// <summary>
        /// Gets a logger by its name and assigns it to a specific category.
        /// </summary>
        /// <param name="category">Category by which a specific logger can be accessed.</param>
        /// <returns>Logger corresponding to the category.</returns>
        /// <remarks>
        /// Specifying the logger name in the categories parameter of LogEntry passes log requests to a specific logger.
        /// Calls the Logger.Writer.Write method.
        /// </remarks>
        public static DeadCodeLogger GetLogger(string category)
        {
            // Looks the category up in the LoggerCollection instance rather than going through
            // CreateLogger.
            return LoggerCollection.Instance.GetLogger(category);
        }

        /// <summary>
        /// Prints information to all the trace listeners for the default logger.
        /// </summary>
        /// <param name="message">The message to output</param>
        /// <remarks>
        /// Outputs message to all trace listeners defined for the 'general' category. 
        /// When this method is called in Release mode, it has no effect.
        /// </remarks>
        public static void Trace(string message)
        {
            // A logger is requested on every call. Trace writes nothing to the event log, so with
            // no logger the message goes nowhere.
            var logger  = CreateLogger(DefaultLogger);
            // Environment.NewLine is appended so each message ends its own line in the listener
            // output.
            logger?.Trace(DeadCodeLogger.TraceLevel.Verbose, message + Environment.NewLine);
        }

        /// <summary>
        /// Writes an error to the event logs as well as to any trace logs associated with the default logger.
        /// </summary>
        /// <param name="message">The error message to output.</param>
        /// <remarks>
        /// Error tracing is associated with the 'general' category by default.
        /// </remarks>
        public static void TraceError(string message)
        {
            // Uses the general category so both overloads share one path.
            TraceError(DefaultLogger, message);
        }

        /// <summary>
        /// Writes an error to the event logs as well as to any trace logs associated with a particular widget
        /// </summary>
        /// <param name="category">Category associated with a particular widget.</param>
        /// <param name="message">The error message to output.</param>
        public static void TraceError(string category, string message)
        {
            var logger = CreateLogger(category);
            logger?.Trace(DeadCodeLogger.TraceLevel.Error, message + Environment.NewLine);
            // The event log entry is written whatever the logger step did. It carries the message
            // without the added newline, prefixed by the process name.
            EventLogService.WriteErrorEntry(GetFormattedMessage(message));
        }

        /// <summary>
        /// Writes an information message to the event logs as well as to any trace logs associated with the default logger.
        /// </summary>
        /// <param name="message">The information message to output.</param>
        /// <remarks>
        /// Information tracing is associated with the 'general' category by default.
        /// </remarks>
        public static void TraceInfo(string message)
        {
            // Uses the general category so both overloads share one path.
            TraceInfo(DefaultLogger, message);
        }

        /// <summary>
        /// Writes a information message to the event logs as well as to any trace logs associated with a particular widget
        /// </summary>
        /// <param name="category">Category associated with a particular widget.</param>
        /// <param name="message">The information message to output.</param>
        public static void TraceInfo(string category, string message)
        {
            var logger = CreateLogger(category);
            logger?.Trace(DeadCodeLogger.TraceLevel.Info, message + Environment.NewLine);
            // Same two steps as TraceError, at the info level and as an information entry.
            EventLogService.WriteInformationEntry(GetFormattedMessage(message));
        }

        /// <summary>
        /// Writes a warning to the event logs as well as to any trace logs associated with the default logger.
        /// </summary>
        /// <param name="message">The warning message to output.</param>
        /// <remarks>
        /// Warning tracing is associated with the 'general' category by default.
        /// </remarks>
        public static void TraceWarning(string message)
        {
            // Uses the general category so both overloads share one path.
            TraceWarning(DefaultLogger, message);
        }

        /// <summary>
        /// Writes a warning to the event logs as well as to any trace logs associated with a particular widget
        /// </summary>
        /// <param name="category">Category associated with a particular widget.</param>
        /// <param name="message">The warning message to output.</param>
        public static void TraceWarning(string category, string message)
        {
            var logger = CreateLogger(category);
            logger?.Trace(DeadCodeLogger.TraceLevel.Warning, message + Environment.NewLine);
            // Same two steps as TraceError, at the warning level and as a warning entry.
            EventLogService.WriteWarningEntry(GetFormattedMessage(message));
        }

        /// <summary>
        /// Gets a message that contains the process name as well as the message.
        /// </summary>
        /// <param name="message">The error/info/warning message to output.</param>
        private static string GetFormattedMessage(string message)
        {
            // Only the process name is used. For a process named Client and the message "Disk
            // full", the result is "Client - Disk full".
            using (var currentProcess = Process.GetCurrentProcess())
                return $"{currentProcess.ProcessName} - {message}";
        }
    }
}
