// Stand-in for the framework's network helpers (the framework assembly is not here): "host:port", with an
// IPv6 address in brackets.
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace Lantedor.Network
{
    public static class EndPointHelper
    {
        public static void BuildStandardString(string host, int port, out string standardString)
        {
            bool isIPv6 = IPAddress.TryParse(host, out IPAddress address) && address.AddressFamily == AddressFamily.InterNetworkV6;
            standardString = string.Format(CultureInfo.InvariantCulture, isIPv6 ? "[{0}]:{1}" : "{0}:{1}", host, port);
        }

        public static string BuildStandardString(string host, int port)
        {
            BuildStandardString(host, port, out string standardString);
            return standardString;
        }
    }
}
