// Stand-in for the directory client's event data (the framework assembly is not here): a step of a log-on to a
// directory server.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class LogonStatusEventArgs : System.EventArgs
    {
        public LogonStatusEventArgs(string server, int port, LogonResult code)
        {
            Server = server;
            Port = port;
            Code = code;
        }

        public string Server { get; }

        public int Port { get; }

        public LogonResult Code { get; }
    }
}
