// Stand-in for the framework's logging API (not available here): the severity of a log line; severities combine as
// flags where a set of them is meant (a debug console subscription).
using System;

namespace Lantedor.Diagnostics.Logging.Core
{
    [Flags]
    public enum LogSeverity
    {
        Trace = 1,
        Debug = 2,
        Performance = 4,
        Information = 8,
        Info = Information,
        Warning = 16,
        Warn = Warning,
        Error = 32,
        Fatal = 64,
    }
}
