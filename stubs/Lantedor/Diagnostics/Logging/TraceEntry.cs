// Stand-in for the framework's logging API (not available here): a log line built by the caller.
namespace Lantedor.Diagnostics.Logging
{
    public class TraceEntry : LogEntry
    {
        public TraceEntry()
        {
        }

        public TraceEntry(string message)
        {
            Message = message;
        }

        public TraceEntry(string format, params object[] args)
        {
            Message = format;
            MessageArguments = args;
        }

        /// <summary>
        /// Sets the details written below the message; returns this entry.
        /// </summary>
        public TraceEntry SetDetailedMessage(string detailedMessage)
        {
            DetailedMessage = detailedMessage;
            return this;
        }

        /// <summary>
        /// Sets the details, formatted (invariant culture); returns this entry.
        /// </summary>
        public TraceEntry SetDetailedMessage(string format, params object[] args)
        {
            DetailedMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
            return this;
        }
    }
}
