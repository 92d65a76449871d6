using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.Configuration
{
    /// <summary>
    /// Stream reception parameters
    /// </summary>
    [DataContract]
    public sealed class StreamReceptionParameters : IStreamReceptionParameters
    {
        /// <summary>
        /// Maximum amount of concurrent receive async we allow.
        /// </summary>
        [DataMember]
        public int ConcurrentReceiveAsync { get; set; }

        /// <summary>
        /// Indicates how do perform copies of the receive buffer.
        /// </summary>
        [DataMember]
        public bool CopyReceptionBuffer { get; set; }

        /// <summary>
        /// The default frequency of timestamping packet coming from a camera.
        /// </summary>
        [DataMember]
        public int DefaultTimestampingFrequency { get; set; }

        /// <summary>
        /// Indicates if the multicast sockets should loopback.
        /// </summary>
        [DataMember]
        public int MulticastLoopback { get; set; }

        /// <summary>
        /// Indicates the multicast time to live.
        /// </summary>
        [DataMember]
        public int MulticastTimeToLive { get; set; }

        /// <summary>
        /// Size of the reader buffer when reading from a network stream.
        /// </summary>
        [DataMember]
        public int NetworkReaderBufferSize { get; set; }

        /// <summary>
        /// Get or sets the initial reception check timeout, in seconds. when no stream were received.
        /// </summary>
        [DataMember]
        public int InitialReceptionCheckTimeout { get; set; }

        /// <summary>
        /// Get or sets the reception check timeout, in seconds. Only used when we are sure some reception were started.
        /// </summary>
        [DataMember]
        public int ReceptionCheckTimeout { get; set; }

        /// <summary>
        /// Defines how much memory the OS will allocate for each socket buffer.
        /// </summary>
        [DataMember]
        public int SocketReceiveBufferSize { get; set; }

        /// <summary>
        /// Defines that each X milliseconds, the stream data should get flushed out.
        /// </summary>
        [DataMember]
        public int StatsTrigger { get; set; }

        /// <summary>
        /// Indicates if statistics should be gathered or not during stream reception.
        /// </summary>
        [DataMember]
        public bool UseReceptionStatistics { get; set; }
    }
}
