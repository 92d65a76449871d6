/*
 * Formats endpoints as address text: DNS endpoints use their own helpers or host, IP endpoints the
 * long address form, with IPv6 bracketed before the port.
 */
using System.Net;
using System.Net.Sockets;
using Lantedor.Net;

namespace Lantedor.StreamManagement.Extensions
{
    public static class EndPointExtensions
    {
        /// <summary>
        /// An IPv6 endpoint on port 554 gives "[address]:554"; other non-DNS endpoints use
        /// ToString().
        /// </summary>
        public static string ToStandardizedString(this EndPoint endPoint) =>
            endPoint switch
            {
                DnsEndPoint dnsEndpoint => dnsEndpoint.ToStandardizedString(),
                _ => endPoint.AddressFamily == AddressFamily.InterNetworkV6 ?
                     $"[{((IPEndPoint)endPoint).Address.ToLongString()}]:{((IPEndPoint)endPoint).Port}" :
                     endPoint.ToString()
            };

        public static string GetAddressString(this EndPoint endPoint) =>
            endPoint switch
            {
                DnsEndPoint dnsEndpoint => dnsEndpoint.Host,
                _ => ((IPEndPoint)endPoint).Address.ToLongString()
            };
    }
}
