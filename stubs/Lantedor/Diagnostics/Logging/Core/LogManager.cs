// Stand-in for the framework's logging API (not available here): the log manager of the process, which hands out loggers.
using System;

namespace Lantedor.Diagnostics.Logging.Core
{
    public sealed class LogManager
    {
        public static LogManager Instance { get; } = new LogManager();

        public ILogger GetClassLogger(Type type)
        {
            return GlobalLogManager.GetClassLogger(type);
        }
    }
}
