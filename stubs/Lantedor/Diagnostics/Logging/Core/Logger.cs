// Stand-in for the framework's logging API (not available here): writes each log line, with the
// app-domain name, to the console's error stream, and to the file that LANTEDOR_LOG_FILE names, if set.
using System;
using System.Globalization;
using System.IO;

namespace Lantedor.Diagnostics.Logging.Core
{
    public class Logger : ILogger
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
