using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net;

namespace Lantedor.StreamManagement
{
    /// <summary>
    /// Distributed int generator for backend code
    /// </summary>
    public class DistributedPortDispenser : IPortDispenser
    {
        /// <summary>
        /// Default Map name.
        /// </summary>
        private const string DefaultMapName = "com.lantedor.geckos.port_allocator";
        private readonly InterProcessIntAllocator m_intAllocator;
        private readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(DistributedPortDispenser));

        /// <summary>
        /// DistributedPortDispenser ctor.
        /// </summary>
        /// <param name="minPort">The rtp redirector minimum port in the range.</param>
        /// <param name="maxPort">The rtp redirector maximum port in the range.</param>
        /// <param name="mapName">An optional mapper name used. <see cref="DefaultMapName"/> is used if not provided.</param>
        /// <exception cref="ArgumentException">If the values are invalid.</exception>
        public DistributedPortDispenser(ushort minPort, ushort maxPort, string mapName = DefaultMapName)
        {
            if (maxPort <= minPort + 2)
            {
                throw new ArgumentException($"At least two free ports required: {nameof(minPort)}({minPort}) {nameof(maxPort)}({maxPort})");
            }
            m_intAllocator = new InterProcessIntAllocator(string.IsNullOrEmpty(mapName) ? DefaultMapName : mapName, minPort, maxPort);
        }

        /// <inheritdoc/>
        public int GetNextPort(ICollection<int> exclusions)
        {
            ushort startingPort = m_intAllocator.Pull();
            var port = startingPort;
            int freePort;
            m_logger.Debug?.Trace($"Received port {startingPort} from the int allocator.");
            do
            {
                freePort = UdpPortProvider.GetFreePort(port, port, port, null, new[] { exclusions });
                if (freePort == -1)
                {
                    var nextPort = m_intAllocator.Pull();

                    m_logger.Debug?.Trace($"Port {port} was denied by the UdpPortProvider, will now try port {nextPort}");

                    port = nextPort;

                    if (port == startingPort)
                    {
                        break;
                    }
                }
            }
            while (freePort == -1);

            return freePort;
        }

        /// <inheritdoc/>
        public int PeekNextPort()
        {
            return m_intAllocator.Peek();
        }
    }
}
