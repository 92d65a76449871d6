// Stand-in for the framework's event-log writer (the framework assembly is not here): writes entries to the system
// event log under the source "Lantedor"; where the event log cannot be written (no such source and no right to make
// it, or no event log on this system) the entry goes to the standard error stream instead.
using System;
using System.Diagnostics;

namespace Lantedor.Diagnostics
{
    public static class EventLogService
    {
        public const string Source = "Lantedor";

        public static void WriteErrorEntry(string message)
        {
            Write(message, EventLogEntryType.Error);
        }

        public static void WriteWarningEntry(string message)
        {
            Write(message, EventLogEntryType.Warning);
        }

        public static void WriteInformationEntry(string message)
        {
            Write(message, EventLogEntryType.Information);
        }

        static void Write(string message, EventLogEntryType type)
        {
            try
            {
                EventLog.WriteEntry(Source, message, type);
            }
            catch (Exception ex) when (ex is System.Security.SecurityException || ex is InvalidOperationException || ex is NotSupportedException || ex is ArgumentException)
            {
                Console.Error.WriteLine("{0} {1}: {2}", type, Source, message);
            }
        }
    }
}
