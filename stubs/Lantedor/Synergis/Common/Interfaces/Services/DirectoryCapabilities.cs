// Stand-in for the client's log-on service contract (the host framework is not here): what the log-on knows of the
// directory it connects to: its host name, its end point ("host:port") and how far the connection went.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public class DirectoryCapabilities
    {
        public DirectoryCapabilities(string directoryHostName, string directoryEndpoint, DirectoryConnectionStatus status)
        {
            DirectoryHostName = directoryHostName;
            DirectoryEndpoint = directoryEndpoint;
            Status = status;
        }

        public string DirectoryHostName { get; }

        public string DirectoryEndpoint { get; }

        public DirectoryConnectionStatus Status { get; }
    }
}
