// Stand-in for the framework's logging API (not available here): the logger interface the parts call.
using System;
using Lantedor.Diagnostics.Logging.Core;

namespace Lantedor.Diagnostics.Logging
{
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// This logger at one severity, or null when that severity is not written.
        /// </summary>
        EnabledLogger Info { get; }

        EnabledLogger Warning { get; }

        EnabledLogger Error { get; }

        EnabledLogger Debug { get; }

        EnabledLogger Performance { get; }

        bool IsInformationEnabled { get; }

        bool IsPerformanceEnabled { get; }

        bool IsErrorEnabled { get; }

        void TraceDebug(TraceEntry entry);

        void TracePerformance(TraceEntry entry);

        void TraceError(Exception exception, string format, params object[] args);

        void Trace(LogSeverity severity, LogEntry entry);

        void TraceInformation(TraceEntry entry);

        void TraceWarning(TraceEntry entry);

        void TraceWarning(Exception exception, string format, params object[] args);

        void TracePerformance(string format, params object[] args);

        void Assert(bool condition, string message);

        void TraceFatal(Exception exception, string format, params object[] args);

        void TraceFatal(string format, params object[] args);

        void TraceError(string format, params object[] args);

        void TraceInformation(string format, params object[] args);

        bool IsDebugEnabled { get; }

        bool IsWarningEnabled { get; }

        void TraceDebug(string format, params object[] args);

        void TraceWarning(string format, params object[] args);
    }
}
