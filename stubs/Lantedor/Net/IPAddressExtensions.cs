// Stand-in for the framework's network helpers (the framework assembly is not here): an IPv4 address as its 32-bit
// number in network order (1.2.3.4 is 0x01020304) and back, its full text, whether it is multicast.
using System.Net;
using System.Net.Sockets;

namespace Lantedor.Net
{
    public static class IPAddressExtensions
    {
        public static bool IsIPv4(this IPAddress address)
        {
            return address != null && address.AddressFamily == AddressFamily.InterNetwork;
        }

        public static long ToLongValue(this IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return ((long)bytes[0] << 24) | ((long)bytes[1] << 16) | ((long)bytes[2] << 8) | bytes[3];
        }

        public static IPAddress ToIpAddress(this long value)
        {
            return new IPAddress(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        /// <summary>
        /// The address in full: IPv4 dotted, IPv6 as eight groups of four hex digits (no "::", no scope).
        /// </summary>
        public static string ToLongString(this IPAddress address)
        {
            if (address.AddressFamily != AddressFamily.InterNetworkV6)
            {
                return address.ToString();
            }
            byte[] bytes = address.GetAddressBytes();
            var groups = new string[8];
            for (int i = 0; i < 8; i++)
            {
                groups[i] = ((bytes[2 * i] << 8) | bytes[2 * i + 1]).ToString("x4");
            }
            return string.Join(":", groups);
        }

        /// <summary>
        /// True for an IPv4 address in 224.0.0.0/4 or an IPv6 address in ff00::/8.
        /// </summary>
        public static bool IsMulticast(this IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            return address.AddressFamily == AddressFamily.InterNetworkV6 ? bytes[0] == 0xff : (bytes[0] & 0xf0) == 0xe0;
        }
    }
}
