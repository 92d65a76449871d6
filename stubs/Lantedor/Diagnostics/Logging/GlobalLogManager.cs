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

        /// <summary>
        /// A logger for one object: its lines carry the class name and the given name of the instance.
        /// </summary>
        public static IInstanceLogger CreateInstanceLogger(object instance, string friendlyName = null)
        {
            string name = instance.GetType().FullName;
            return new Logger(string.IsNullOrEmpty(friendlyName) ? name : name + "[" + friendlyName + "]");
        }
    }
}
