using Lantedor.Diagnostics.Logging;
using Lantedor.Net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Used in conjunction with deprecated live builder.  Object used to reserve a port for incomming multicast udp connections.
    /// </summary>
    public static class UnicastPortAllocator
    {
        /// <summary>
        /// Represents the port allocator.
        /// </summary>
        private class AllocatedPort : Loggable
        {
            /// <summary>
            /// IPv4 socket (created only if IPv4 transportation protocol is supported(e.g. RTP over UDP/IPv4))
            /// </summary>
            private Socket m_lockedIPv4Socket;

            /// <summary>
            /// IPv6 socket (created only if IPv6 transportation protocol is supported(e.g. RTP over UDP/IPv6))
            /// </summary>
            private Socket m_lockedIPv6Socket;

            /// <summary>
            /// Gets the friendly name.
            /// </summary>
            /// <value>The friendly name.</value>
            public string FriendlyName { get; }

            /// <summary>
            /// Initializes a new instance of the <see cref="AllocatedPort"/> class.
            /// </summary>
            /// <param name="friendlyName">Name of the friendly.</param>
            /// <param name="port">The port.</param>
            /// <param name="createSocket">if set to <c>true</c> [create socket].</param>
            public AllocatedPort(string friendlyName, int port, bool createSocket) : base(friendlyName)
            {
                FriendlyName = friendlyName;

                if (createSocket)
                {
                    if (Socket.OSSupportsIPv4)
                    {
                        m_lockedIPv4Socket = CreateSocket(new IPEndPoint(IPAddress.Any, port));
                    }

                    if (Socket.OSSupportsIPv6)
                    {
                        try
                        {
                            m_lockedIPv6Socket = CreateSocket(new IPEndPoint(IPAddress.IPv6Any, port));
                        }
                        catch
                        {
                            DisposeSocket(m_lockedIPv4Socket);
                            m_lockedIPv4Socket = null;
                            throw;
                        }
                    }

                    Logger.Debug?.Trace($"Sucessfully created a socket bound to port {port}");
                }
            }

            /// <summary>
            /// Creates the socket.
            /// </summary>
            /// <param name="endpoint">The endpoint.</param>
            private static Socket CreateSocket(IPEndPoint endpoint)
            {
                Socket udpSocket = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                try
                {
                    udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                    udpSocket.Bind(endpoint);
                }
                catch
                {
                    udpSocket.Close();
                    throw;
                }
                return udpSocket;
            }

            /// <summary>
            /// Called when [dispose].
            /// </summary>
            protected override void OnDispose()
            {
                DisposeSocket(m_lockedIPv4Socket);
                m_lockedIPv4Socket = null;

                DisposeSocket(m_lockedIPv6Socket);
                m_lockedIPv6Socket = null;

                base.OnDispose();
            }

            /// <summary>
            /// Releases the used unused family.
            /// </summary>
            /// <param name="familyToRelease">The unused family.</param>
            /// <returns>System.Net.Sockets.Socket.</returns>
            /// <exception cref="System.NullReferenceException">Socket was requested from a NonCreatedSocket AllocatedPort (or did we called ReleaseUnusedSocket twice with ipv4 and ipv6?).</exception>
            public Socket ReleaseUnusedFamily(AddressFamily familyToRelease)
            {
                Socket usedSocket;
                if (familyToRelease == AddressFamily.InterNetwork)
                {
                    usedSocket = m_lockedIPv4Socket;
                    DisposeSocket(m_lockedIPv6Socket);
                    m_lockedIPv6Socket = null;
                }
                else
                {
                    usedSocket = m_lockedIPv6Socket;
                    DisposeSocket(m_lockedIPv4Socket);
                    m_lockedIPv4Socket = null;
                }

                if (usedSocket == null)
                {
                    throw new NullReferenceException("Socket was requested from a NonCreatedSocket AllocatedPort (or did we called ReleaseUnusedSocket twice with ipv4 and ipv6?).");
                }

                return usedSocket;
            }

            /// <summary>
            /// Disposes the socket.
            /// </summary>
            /// <param name="socket">The socket.</param>
            private static void DisposeSocket(Socket socket)
            {
                if (socket != null)
                {
                    try
                    {
                        socket.Shutdown(SocketShutdown.Both);
                    }
                    catch (SocketException)
                    {
                        // Ignore exceptions when we cannot shutdown a socket
                    }

                    socket.Close();
                }
            }

            /// <summary>
            /// Returns the socket and recreates another one. This can be used after a socket closure from another process to renew the port.
            /// </summary>
            /// <param name="family">The family.</param>
            public Socket Renew(AddressFamily family)
            {
                if (family == AddressFamily.InterNetwork && m_lockedIPv4Socket != null)
                {
                    var endpoint = (IPEndPoint)m_lockedIPv4Socket.LocalEndPoint;
                    DisposeSocket(m_lockedIPv4Socket);
                    m_lockedIPv4Socket = CreateSocket(endpoint);
                    return m_lockedIPv4Socket;
                }

                if (family == AddressFamily.InterNetworkV6 && m_lockedIPv6Socket != null)
                {
                    var endpoint = (IPEndPoint)m_lockedIPv6Socket.LocalEndPoint;
                    DisposeSocket(m_lockedIPv6Socket);
                    m_lockedIPv6Socket = CreateSocket(endpoint);
                    return m_lockedIPv6Socket;
                }

                return null;
            }
        }

        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(UnicastPortAllocator));

        /// <summary>
        /// Allow us to determine ports that are always excluded when determining a free port to map with our range.
        /// Those are ports use by update service to communicate.(lantedorUpdateSourcePort,lantedorUpdateSourcePortTransient).
        /// Falling into a well known port will make the dispenser to advance its next port value and slow it down.
        /// </summary>
        private static readonly ICollection<int> s_alwaysExcludedPort = new[] { 6005, 6006 };

        /// <summary>
        /// Map of port >>AllocatedPort
        /// </summary>
        private static readonly Dictionary<int, AllocatedPort> s_usedPorts = new Dictionary<int, AllocatedPort>();

        /// <summary>
        /// Default max port value
        /// </summary>
        public const int DefaultMaxPort = 6500;

        /// <summary>
        /// Default min port value
        /// </summary>
        public const int DefaultMinPort = 6000;

        /// <summary>
        /// Multicast udp max port number
        /// </summary>
        private static int s_maxPort = DefaultMaxPort;

        /// <summary>
        /// Multicast udp min port number
        /// </summary>
        private static int s_minPort = DefaultMinPort;

        /// <summary>
        /// Ports allocation strategy
        /// </summary>
        private static IPortDispenser s_portDispenser = new DefaultPortDispenser(DefaultMinPort, DefaultMaxPort);

        /// <summary>
        /// Gets a UDP free port
        /// </summary>
        /// <param name="friendlyName">Name to use for this port</param>
        /// <param name="createSocket">Create a socket for this port</param>
        /// <returns>Free udp port</returns>
        public static int GetPort(string friendlyName, bool createSocket = true)
        {
            lock (s_usedPorts)
            {
                var validPort = s_portDispenser.GetNextPort(s_alwaysExcludedPort.Union(s_usedPorts.Keys).ToList());

                if (validPort == -1)
                {
                    var exclusion = s_alwaysExcludedPort.Union(s_usedPorts.Select(pair => pair.Key)).ToList();

                    s_logger.TraceWarning(new TraceEntry("Port allocation failed for {0}. ", friendlyName).SetDetailedMessage(@"{0} - {1} Starting port {2}
Excluding {3}", s_minPort, s_maxPort, (object)s_portDispenser.PeekNextPort(), string.Join(",", exclusion)));
                    TracePortAllocation();

                    var availabilityReport = GetStatus();
                    throw new UnicastPortAllocationException(string.Format("Could not get udp port for {0}\r\n\r\n{1}", friendlyName, availabilityReport));
                }

                s_usedPorts.Add(validPort, new AllocatedPort(friendlyName, validPort, createSocket));

                s_logger.Debug?.Trace(new TraceEntry("Assigning port {0} to {1}. ({2} ports assigned, next starting port {3})...", validPort, friendlyName, s_usedPorts.Count, s_portDispenser.PeekNextPort()).SetDetailedMessage(GetStatus()));
                return validPort;
            }
        }

        public static Socket GetSocketForPort(int port, AddressFamily addressFamily)
        {
            lock (s_usedPorts)
            {
                if (s_usedPorts.TryGetValue(port, out var p))
                {
                    return p.ReleaseUnusedFamily(addressFamily);
                }
            }
            return null;
        }

        /// <summary>
        /// Get the current status of the PortAllocator
        /// </summary>
        /// <returns></returns>
        public static string GetStatus()
        {
            var fixedExclusions = s_alwaysExcludedPort.Where(p => s_minPort <= p && p <= s_maxPort).ToList();
            var sb = new StringBuilder();
            string excludedPortMsg = null;
            if (fixedExclusions.Any())
            {
                excludedPortMsg = $@"Excluded: {fixedExclusions.StringJoin(", ")}";
            }
            lock (s_usedPorts)
            {
                sb.AppendLine(@"---------------------------------------------------------");
                sb.AppendLine("Number of incomming ports assigned: {0}", s_usedPorts.Count);
                sb.AppendLine("Next starting port: {0} ({1})", s_portDispenser.PeekNextPort(), s_portDispenser.GetType());
                sb.AppendLine("Range: {0} - {1}", s_minPort, s_maxPort);
                if (!string.IsNullOrEmpty(excludedPortMsg))
                {
                    sb.AppendLine(excludedPortMsg);
                }

                if (s_usedPorts.Count == 0)
                {
                    return sb.ToString();
                }

                sb.AppendLine();
                sb.AppendLine("Assignation:");

                var usedPortsSortedList = new SortedList<int, AllocatedPort>(s_usedPorts);
                int count = 0;
                foreach (var usedPort in usedPortsSortedList)
                {
                    var port = usedPort.Key;
                    var friendlyName = usedPort.Value.FriendlyName;

                    sb.AppendLine($@"  {++count}. {port} - {friendlyName}");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Release all conmections.
        /// </summary>
        public static void ReleaseAllPorts()
        {
            lock (s_usedPorts)
            {
                s_logger.Info?.Trace("Releasing all {0} ports.", s_usedPorts.Count);
                foreach (var pair in s_usedPorts)
                {
                    pair.Value.Dispose();
                }
                s_usedPorts.Clear();
            }
        }

        /// <summary>
        /// Release a port.
        /// </summary>
        /// <param name="port">Port to release</param>
        public static void ReleasePort(int port)
        {
            lock (s_usedPorts)
            {
                string name = "Unknown";
                if (s_usedPorts.TryGetValue(port, out var p))
                {
                    name = p.FriendlyName;
                    p.Dispose();
                    s_usedPorts.Remove(port);
                }

                s_logger.Info?.Trace("Releasing port {0} ({1}). ({2} ports assigned)", port, name, s_usedPorts.Count);
            }
        }

        /// <summary>
        /// Set the port range to use when selecting ports.
        /// <remarks>For internal use only.</remarks>
        /// </summary>
        /// <param name="minPort">Min port value</param>
        /// <param name="maxPort">Max port value</param>
        /// <param name="portDispenser">Optional port dispenser.</param>
        /// <exception cref="UnicastPortAllocationException">Invalid port range.  MaxPort must be higher than MinPort ({0} - {1})</exception>
        public static void SetRange(int minPort, int maxPort, IPortDispenser portDispenser = null)
        {
            lock (s_usedPorts)
            {
                if (maxPort <= minPort)
                {
                    throw new UnicastPortAllocationException($"Invalid port range.  MaxPort must be higher than MinPort ({minPort} - {maxPort})");
                }

                if (s_minPort == minPort && s_maxPort == maxPort && portDispenser == null)
                {
                    // Nothing to change.
                    return;
                }

                if (s_usedPorts.Count > 0)
                {
                    s_logger.Warning?.Trace($"Calling SetRange when ports have already been allocated ({s_usedPorts.Count} port allocated) " +
                                            $"yields unknown results (was {s_minPort} - {s_maxPort} changing to {minPort} - {maxPort})");
                }
                s_portDispenser = portDispenser ?? new DefaultPortDispenser(minPort, maxPort);
                s_minPort = minPort;
                s_maxPort = maxPort;

                s_logger.Info?.Trace("Port range set from {0} to {1}", s_minPort, s_maxPort);
            }
        }

        private static void TracePortAllocation()
        {
            if (s_logger.IsPerformanceEnabled)
            {
                var traceEntry = new TraceEntry(
                    "{0}/{1} ({2} - {3}) allocated ports", s_usedPorts.Count, s_maxPort - s_minPort, s_minPort, s_maxPort);

                // Puts all allocated ports into a string to be logged with the trace entry.
                var allocatedPorts = new StringBuilder();
                int portNb = 0;

                foreach (var pair in s_usedPorts)
                {
                    var port = pair.Key;
                    var friendlyName = pair.Value.FriendlyName;

                    allocatedPorts.AppendFormat("\t{0}. {1} - {2}{3}", ++portNb, port, friendlyName, Environment.NewLine);
                }

                traceEntry.DetailedMessage = allocatedPorts.ToString();
                s_logger.TracePerformance(traceEntry);
            }
        }

        /// <summary>
        /// Returns the socket and recreates another one. This can be used after a socket closure from another process to renew the port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="addressFamily">The address family.</param>
        /// <returns>Renewed socket.</returns>
        public static Socket RenewSocketForPort(int port, AddressFamily addressFamily)
        {
            lock (s_usedPorts)
            {
                if (s_usedPorts.TryGetValue(port, out var p))
                {
                    return p.Renew(addressFamily);
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Default port dispenser using a UDP port availability.
    /// </summary>
    public class DefaultPortDispenser : IPortDispenser
    {
        private readonly int m_minPort;
        private readonly int m_maxPort;
        private int m_next;

        public DefaultPortDispenser(int minPort, int maxPort)
        {
            m_minPort = m_next = minPort;
            m_maxPort = maxPort;
        }

        public int GetNextPort(ICollection<int> exclusions)
        {
            var current = m_next++;

            if (m_next > m_maxPort)
            {
                m_next = m_minPort;
            }

            return UdpPortProvider.GetFreePort(m_minPort, m_maxPort, current, exclusions: new[] { exclusions });
        }

        public int PeekNextPort()
        {
            return m_next;
        }
    }
}
