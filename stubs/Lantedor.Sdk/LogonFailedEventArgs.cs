// Stand-in for the directory server's client API (not available here): raised by Engine when a logon is refused or the directory cannot be reached.
using System;

namespace Lantedor.Sdk
{
    public class LogonFailedEventArgs : EventArgs
    {
        public LogonFailedEventArgs(string formattedErrorMessage)
        {
            FormattedErrorMessage = formattedErrorMessage;
        }

        public string FormattedErrorMessage { get; }
    }
}
