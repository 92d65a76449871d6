// Stand-in for the framework's logging API (not available here): writes each log line, with the
// app-domain name, to the console's error stream, and to the file that LANTEDOR_LOG_FILE names, if set.
using System;
using System.Globalization;
using System.IO;

namespace Lantedor.Diagnostics.Logging.Core
{
    public class Logger : IInstanceLogger
    {
        static readonly object s_lock = new object();

        readonly string m_name;

        public Logger(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// The name written in every log line of this process, AppDomain.FriendlyName until it is set.
        /// </summary>
        public static string AppDomainName { get; set; }

        public EnabledLogger Info => new EnabledLogger(this, LogSeverity.Information);

        public EnabledLogger Warning => new EnabledLogger(this, LogSeverity.Warning);

        public EnabledLogger Error => new EnabledLogger(this, LogSeverity.Error);

        public EnabledLogger Debug => IsDebugEnabled ? new EnabledLogger(this, LogSeverity.Debug) : null;

        public EnabledLogger Performance => IsPerformanceEnabled ? new EnabledLogger(this, LogSeverity.Performance) : null;

        public bool IsInformationEnabled => true;

        public bool IsErrorEnabled => true;

        /// <summary>
        /// Performance lines are written with the debug lines, or when the debug console subscribed to them.
        /// </summary>
        public bool IsPerformanceEnabled => Environment.GetEnvironmentVariable("LANTEDOR_LOG_DEBUG") == "1" || IsSubscribed(LogSeverity.Performance);

        /// <summary>
        /// The severities that the debug console asked for, by logger (class) name, on top of the usual ones.
        /// </summary>
        static readonly System.Collections.Concurrent.ConcurrentDictionary<string, LogSeverity> s_subscriptions =
            new System.Collections.Concurrent.ConcurrentDictionary<string, LogSeverity>();

        public static void Subscribe(LogSeverity severities, string loggerName)
        {
            s_subscriptions.AddOrUpdate(loggerName, severities, (name, current) => current | severities);
        }

        public static void Unsubscribe(LogSeverity severities, string loggerName)
        {
            s_subscriptions.AddOrUpdate(loggerName, 0, (name, current) => current & ~severities);
        }

        bool IsSubscribed(LogSeverity severity)
        {
            int bracket = m_name.IndexOf('[');
            string className = bracket < 0 ? m_name : m_name.Substring(0, bracket);
            return s_subscriptions.TryGetValue(className, out LogSeverity subscribed) && (subscribed & severity) != 0;
        }

        public void Trace(LogSeverity severity, LogEntry entry)
        {
            Write(Label(severity), entry.ToString());
        }

        public void TraceError(Exception exception, string format, params object[] args)
        {
            Write("ERROR", Format(format, args) + Environment.NewLine + exception);
        }

        public void TracePerformance(TraceEntry entry)
        {
            if (IsPerformanceEnabled)
            {
                Trace(LogSeverity.Performance, entry);
            }
        }

        public void TraceDebug(TraceEntry entry)
        {
            if (IsDebugEnabled)
            {
                Trace(LogSeverity.Debug, entry);
            }
        }

        static string Label(LogSeverity severity)
        {
            switch (severity)
            {
                case LogSeverity.Information:
                    return "INFO";
                case LogSeverity.Warning:
                    return "WARNING";
                default:
                    return severity.ToString().ToUpperInvariant();
            }
        }

        public void TraceInformation(TraceEntry entry)
        {
            Trace(LogSeverity.Information, entry);
        }

        public void TraceWarning(TraceEntry entry)
        {
            Trace(LogSeverity.Warning, entry);
        }

        public void TraceWarning(Exception exception, string format, params object[] args)
        {
            Write("WARNING", Format(format, args) + Environment.NewLine + exception);
        }

        public void TracePerformance(string format, params object[] args)
        {
            Write("PERFORMANCE", Format(format, args));
        }

        /// <summary>
        /// A failed assertion is written as an error line.
        /// </summary>
        public void Assert(bool condition, string message)
        {
            if (!condition)
            {
                Write("ERROR", "Assertion failed: " + message);
            }
        }

        public void Dispose()
        {
        }

        public void TraceFatal(Exception exception, string format, params object[] args)
        {
            Write("FATAL", Format(format, args) + Environment.NewLine + exception);
        }

        public void TraceFatal(string format, params object[] args)
        {
            Write("FATAL", Format(format, args));
        }

        public void TraceError(string format, params object[] args)
        {
            Write("ERROR", Format(format, args));
        }

        public void TraceInformation(string format, params object[] args)
        {
            Write("INFO", Format(format, args));
        }

        /// <summary>
        /// Debug lines are written when the environment variable LANTEDOR_LOG_DEBUG is 1.
        /// </summary>
        public bool IsDebugEnabled => Environment.GetEnvironmentVariable("LANTEDOR_LOG_DEBUG") == "1" || IsSubscribed(LogSeverity.Debug);

        public bool IsWarningEnabled => true;

        public void TraceDebug(string format, params object[] args)
        {
            if (IsDebugEnabled)
            {
                Write("DEBUG", Format(format, args));
            }
        }

        public void TraceWarning(string format, params object[] args)
        {
            Write("WARNING", Format(format, args));
        }

        static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }

        void Write(string severity, string message)
        {
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}: {4}",
                DateTime.Now, AppDomainName ?? AppDomain.CurrentDomain.FriendlyName, severity, m_name, message);
            lock (s_lock)
            {
                Console.Error.WriteLine(line);
                string file = Environment.GetEnvironmentVariable("LANTEDOR_LOG_FILE");
                if (!string.IsNullOrEmpty(file))
                {
                    File.AppendAllText(file, line + Environment.NewLine);
                }
            }
        }
    }
}
