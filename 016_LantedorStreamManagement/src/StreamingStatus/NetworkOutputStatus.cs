/*
 * Carries the state of one network output, identified by its session, for serialization and
 * display. As with the input status, endpoints travel as string companion properties: null is
 * written as an empty string and an empty string is read back as null, so unset endpoints survive
 * a round trip. ToString builds a labelled report from those strings and the counters, printing
 * the RTP endpoints only when they are set.
 */
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using Lantedor.Net;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// NetworkOutputStatus
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class NetworkOutputStatus
    {
        /// <summary>
        /// Remote IP address
        /// </summary>
        public IPEndPoint RemoteEndPoint { get; set; }

        /// <summary>
        /// Local IP address
        /// </summary>
        public IPEndPoint LocalEndPoint { get; set; }

        /// <summary>
        /// Remote IP address (rtp)
        /// </summary>
        public IPEndPoint RemoteRtpEndPoint { get; set; }

        /// <summary>
        /// Local IP address (rtp)
        /// </summary>
        public IPEndPoint LocalRtpEndPoint { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        [DataMember]
        public string RemoteIpEndPointString
        {
            get
            {
                return RemoteEndPoint == null
                    ? string.Empty
                    : RemoteEndPoint.ToString();
            }
            // Empty text clears the endpoint; any other text goes to IpEndPointHelpers.Parse.
            set { RemoteEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// IP
        /// </summary>
        [DataMember]
        public string LocalIpEndPointString
        {
            get
            {
                return LocalEndPoint == null
                    ? string.Empty
                    : LocalEndPoint.ToString();
            }
            set { LocalEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// String form of the remote RTP endpoint, serialized in place of the IPEndPoint itself; an
        /// empty string means no endpoint.
        /// </summary>
        [DataMember]
        public string RemoteRtpIpEndPointString
        {
            get
            {
                return RemoteRtpEndPoint == null
                    ? string.Empty
                    : RemoteRtpEndPoint.ToString();
            }
            set { RemoteRtpEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// String form of the local RTP endpoint, following the same empty-means-null rule.
        /// </summary>
        [DataMember]
        public string LocalRtpIpEndPointString
        {
            get
            {
                return LocalRtpEndPoint == null
                    ? string.Empty
                    : LocalRtpEndPoint.ToString();
            }
            set { LocalRtpEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// Type of transport.
        /// </summary>
        [DataMember]
        public NetworkTransports NetworkTransport { get; set; }

        /// <summary>
        /// Packet lost.
        /// </summary>
        [DataMember]
        public uint PacketLost { get; set; }

        /// <summary>
        /// Session id.
        /// </summary>
        [DataMember]
        public string Session { get; set; }

        /// <summary>
        /// Output status.
        /// </summary>
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// Total byte transmitted.
        /// </summary>
        [DataMember]
        public uint TotalByteCount { get; set; }

        /// <summary>
        /// Encoding
        /// </summary>
        [DataMember]
        public string Encoding { get; set; }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.AppendFormat("Session:           {0}\r\n", Session);
            str.AppendFormat("Status:            {0}\r\n", Status);
            // Remote and local lines are always printed, with an empty value when the endpoint is
            // null.
            str.AppendFormat("Remote IP:         {0}\r\n", RemoteIpEndPointString);
            // RTP endpoints are optional, so their lines appear only when the endpoint object is
            // set.
            if (RemoteRtpEndPoint != null)
            {
                str.AppendFormat("Remote Rtp IP:     {0}\r\n", RemoteRtpIpEndPointString);
            }
            str.AppendFormat("Local IP:          {0}\r\n", LocalIpEndPointString);
            if (LocalRtpEndPoint != null)
            {
                str.AppendFormat("Local Rtp IP:      {0}\r\n", LocalRtpIpEndPointString);
            }
            // Encoding is skipped when null, empty or whitespace.
            if (!string.IsNullOrWhiteSpace(Encoding)) str.AppendFormat("Encoding:          {0}\r\n", Encoding);
            str.AppendFormat("NetworkTransport:  {0}\r\n", NetworkTransport);
            // Unlike the input report, the loss count is printed even when it is zero.
            str.AppendFormat("PacketLost:        {0}\r\n", PacketLost);
            // No trailing line break; StreamOutputStatus starts each output on a new line and
            // tabifies this text.
            str.AppendFormat("TotalByteCount:    {0}", TotalByteCount);

            return str.ToString();
        }
    }
}
