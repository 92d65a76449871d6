// Stand-in for the framework's network helpers (the framework assembly is not here): reads "address:port", with an IPv6
// address in brackets ("[::1]:554").
using System;
using System.Globalization;
using System.Net;

namespace Lantedor.Net
{
    public static class IpEndPointHelpers
    {
        /// <summary>
        /// Throws FormatException when the text is not an address and a port.
        /// </summary>
        public static IPEndPoint Parse(string text)
        {
            int colon = text.LastIndexOf(':');
            if (colon <= 0 || (text.IndexOf(':') != colon && !text.StartsWith("[", StringComparison.Ordinal)))
            {
                throw new FormatException("Not an end point: " + text);
            }
            string host = text.Substring(0, colon).Trim('[', ']');
            return new IPEndPoint(IPAddress.Parse(host), int.Parse(text.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture));
        }
    }
}
