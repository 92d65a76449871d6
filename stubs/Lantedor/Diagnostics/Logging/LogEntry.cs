// Stand-in for the framework's logging API (not available here): one log line's message, its format
// arguments, details and exception.
using System;
using System.Globalization;
using System.Text;

namespace Lantedor.Diagnostics.Logging
{
    public class LogEntry
    {
        public string Message { get; set; }

        public object[] MessageArguments { get; set; }

        public string DetailedMessage { get; set; }

        public string Context { get; set; }

        public Exception Exception { get; set; }

        public override string ToString()
        {
            var text = new StringBuilder();
            if (!string.IsNullOrEmpty(Context))
            {
                text.Append(Context).Append(" > ");
            }
            text.Append(MessageArguments == null || MessageArguments.Length == 0 ? Message : string.Format(CultureInfo.InvariantCulture, Message, MessageArguments));
            if (!string.IsNullOrEmpty(DetailedMessage))
            {
                text.Append(Environment.NewLine).Append(DetailedMessage);
            }
            if (Exception != null)
            {
                text.Append(Environment.NewLine).Append(Exception);
            }
            return text.ToString();
        }
    }
}
