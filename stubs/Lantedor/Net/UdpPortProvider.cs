// Stand-in for the framework's network helpers (the framework assembly is not here): finds a UDP port that is free on
// this machine: no UDP listener holds it and it can be bound for a moment.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Lantedor.Net
{
    public static class UdpPortProvider
    {
        /// <summary>
        /// The first port of [minPort, maxPort], from startPort on and wrapping around, that no exclusion list holds and
        /// that can be bound on the address (any address when null); -1 when there is none.
        /// </summary>
        public static int GetFreePort(int minPort, int maxPort, int startPort, IPAddress address = null, IEnumerable<ICollection<int>> exclusions = null)
        {
            if (minPort > maxPort)
            {
                return -1;
            }
            List<ICollection<int>> excluded = exclusions?.Where(e => e != null).ToList() ?? new List<ICollection<int>>();
            HashSet<int> listening = ListeningPorts();
            int count = maxPort - minPort + 1;
            int start = startPort < minPort || startPort > maxPort ? minPort : startPort;
            for (int i = 0; i < count; i++)
            {
                int port = minPort + (start - minPort + i) % count;
                if (listening.Contains(port) || excluded.Any(e => e.Contains(port)))
                {
                    continue;
                }
                if (IsFree(address ?? IPAddress.Any, port))
                {
                    return port;
                }
            }
            return -1;
        }

        private static HashSet<int> ListeningPorts()
        {
            try
            {
                return new HashSet<int>(IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Select(e => e.Port));
            }
            catch (NetworkInformationException)
            {
                return new HashSet<int>();
            }
        }

        private static bool IsFree(IPAddress address, int port)
        {
            try
            {
                using (var socket = new Socket(address.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Bind(new IPEndPoint(address, port));
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
