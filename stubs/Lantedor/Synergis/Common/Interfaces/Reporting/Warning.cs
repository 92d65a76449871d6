// Stand-in for the SDK's report warning (the framework assembly is not here): a message that a report filter shows when it
// is not applied or not filled properly.
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    public class Warning
    {
        public Warning(string title, string message)
            : this(title, message, false, WarningMode.Warning)
        {
        }

        public Warning(string title, string message, WarningMode mode)
            : this(title, message, false, mode)
        {
        }

        public Warning(string title, string message, bool isBlocking, WarningMode mode)
        {
            Title = title;
            Message = message;
            Mode = mode;
        }

        public string Title { get; }

        public string Message { get; }

        public WarningMode Mode { get; }
    }
}
