/*
 * Formats a DNS endpoint's host and port as one string through EndPointHelper.BuildStandardString;
 * a null endpoint throws when its Host is read.
 */
using System.Net;
using Lantedor.Network;

namespace Lantedor.StreamManagement.Extensions
{
    public static class DnsEndPointExtensions
    {
        public static string ToStandardizedString(this DnsEndPoint endPoint)
        {
            string standardString;
            EndPointHelper.BuildStandardString(endPoint.Host, endPoint.Port, out standardString);
            return standardString;
        }
    }
}
