// Stand-in for the framework's logging API (not available here): a logger at one severity, handed out
// (ILogger.Info, .Warning, ...) only when that severity is written, so callers write logger.Info?.Trace(...).
using System;
using Lantedor.Diagnostics.Logging.Core;

namespace Lantedor.Diagnostics.Logging
{
    public sealed class EnabledLogger
    {
        readonly ILogger m_logger;
        readonly LogSeverity m_severity;

        public EnabledLogger(ILogger logger, LogSeverity severity)
        {
            m_logger = logger;
            m_severity = severity;
        }

        public void Trace(string format, params object[] args)
        {
            Trace(new TraceEntry(format, args));
        }

        public void Trace(Exception exception, string format, params object[] args)
        {
            Trace(new TraceEntry(format, args) { Exception = exception });
        }

        public void Trace(TraceEntry entry)
        {
            m_logger.Trace(m_severity, entry);
        }
    }
}
