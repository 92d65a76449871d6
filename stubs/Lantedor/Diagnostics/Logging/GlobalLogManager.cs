// Stand-in for the framework's logging API (not available here): hands out the loggers that write log lines.
using System;
using Lantedor.Diagnostics.Logging.Core;

namespace Lantedor.Diagnostics.Logging
{
    public static class GlobalLogManager
    {
        public static ILogger GetClassLogger(Type type)
        {
            return new Logger(type.FullName);
        }
    }
}
