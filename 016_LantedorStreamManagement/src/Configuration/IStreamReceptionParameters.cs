namespace Lantedor.StreamManagement.Configuration
{
    public interface IStreamReceptionParameters
    {
        /// <summary>
        /// <para>Number of receive operations done in parallel on the same port for different sources and destinations.</para>
        /// </summary>
        int ConcurrentReceiveAsync { get; set; }

        /// <summary>
        /// <para>Default number of packets to receive before verifying the timestamp that should have gone through.</para>
        /// </summary>
        int DefaultTimestampingFrequency { get; set; }

        /// <summary>
        /// <para>Number of packets that can be buffered while waiting to accept the first packet of a new source (when multiple sources stream on the same
        ///  port).</para>
        /// <para>More packets can be buffered after a new source is accepted, but they should be all received as soon as possible.</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        int NetworkReaderBufferSize { get; set; }

        /// <summary>
        /// <para>Whether multicast traffic from the some sender is received by that same sender. this option is usually disabled by default</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        int MulticastLoopback { get; set; }

        /// <summary>
        /// <para>Time to live for multicast packets: represents the number of network gateways allowed before the packet is dropped.</para>
        /// <para>Note: it is advised to use a higher value that the suggested default when video is streamed on a different network to prevent any packet loss due to 
        /// <see cref="NetworkReaderBufferSize"/> being reached by packets that follow the ttl path to the destination.</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        int MulticastTimeToLive { get; set; }

        /// <summary>
        /// <para>Timeout to receive the first packet. If no packet is received within the given delay, it is assumed that the source does not stream.</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        int InitialReceptionCheckTimeout { get; }

        /// <summary>
        /// <para>Timeout to receive packets after one has been received. If no packet is received for the delay, it is assumed that the source stopped  streaming.</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        int ReceptionCheckTimeout { get; set; }

        /// <summary>
        /// <para>Size of the receive buffer in the socket.</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        int SocketReceiveBufferSize { get; set; }
        
        /// <summary>
        /// <para>Indicates if the receive buffer must be dynamically copied (allocated) before each new packet reception.</para>
        /// </summary>
        /// <remarks>
        /// Introduced in Security Center 5.2 GA.
        /// </remarks>
        bool CopyReceptionBuffer { get; set; }

        /// <summary>
        /// <para>After how many packets received, we want to read the statistics of the UDP Socket readers.</para>
        /// </summary>
        int StatsTrigger { get; set; }

        /// <summary>
        /// <para>Indicates if the UDP socket readers statistics should be updated after <see cref="StatsTrigger"/> packets are received.</para>
        /// </summary>
        bool UseReceptionStatistics { get; set; } 
    }
}
