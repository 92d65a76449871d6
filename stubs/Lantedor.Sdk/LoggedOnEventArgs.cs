// Stand-in for the directory server's client API (not available here): raised by Engine when a logon succeeds.
using System;

namespace Lantedor.Sdk
{
    public class LoggedOnEventArgs : EventArgs
    {
        public LoggedOnEventArgs(string serverName, string userName)
        {
            ServerName = serverName;
            UserName = userName;
        }

        public string ServerName { get; }

        public string UserName { get; }
    }
}
