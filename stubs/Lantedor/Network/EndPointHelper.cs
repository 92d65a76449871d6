// Stand-in for the framework's network helpers (the framework assembly is not here): "host:port", with an
// IPv6 address in brackets.
using System;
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

        /// <summary>
        /// The end point of "host:port" (an IPv6 address in brackets); a host without port gets port 0; null for none.
        /// </summary>
        public static EndPoint ParseEndpoint(string endpoint)
        {
            if (string.IsNullOrWhiteSpace(endpoint))
            {
                return null;
            }
            string host = endpoint.Trim();
            string port = null;
            if (host.StartsWith("[", StringComparison.Ordinal) && host.IndexOf(']') > 0)
            {
                int close = host.IndexOf(']');
                port = close + 1 < host.Length && host[close + 1] == ':' ? host.Substring(close + 2) : null;
                host = host.Substring(1, close - 1);
            }
            else if (host.IndexOf(':') > 0 && host.IndexOf(':') == host.LastIndexOf(':'))
            {
                port = host.Substring(host.IndexOf(':') + 1);
                host = host.Substring(0, host.IndexOf(':'));
            }
            int.TryParse(port, NumberStyles.Integer, CultureInfo.InvariantCulture, out int portNumber);
            return IPAddress.TryParse(host, out IPAddress address) ? (EndPoint)new IPEndPoint(address, portNumber) : new DnsEndPoint(host, portNumber);
        }

        public static string BuildStandardString(string host, int port)
        {
            BuildStandardString(host, port, out string standardString);
            return standardString;
        }
    }
}
