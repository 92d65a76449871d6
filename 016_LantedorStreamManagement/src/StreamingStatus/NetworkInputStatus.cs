/*
 * Carries the measured state of one network input of a stream so it can be serialized and printed.
 * The endpoint and address properties are not data members; each one crosses serialization through
 * a string companion property whose getter formats the object and whose setter parses the text
 * back. ToString reads those companions and the counters to build a labelled report with one line
 * per field, leaving out lines whose values are unset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Net;
using Lantedor.Net;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Serialization;
using Lantedor.StreamManagement.StreamingStatus.RtspEvents;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// NetworkInput status
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class NetworkInputStatus
    {
        /// <summary>
        /// Bit rate in kb/sec.
        /// </summary>
        [DataMember]
        public double BitRate { get; set; }

        /// <summary>
        /// IP address
        /// </summary>
        public IPEndPoint IpEndPoint { get; set; }

        /// <summary>
        /// Network interface address.
        /// </summary>
        public IPEndPoint LocalIpEndPoint { get; set; }

        /// <summary>
        /// Remote IP address (rtp)
        /// </summary>
        public IPEndPoint RtpIpEndPoint { get; set; }

        /// <summary>
        /// Network interface address.
        /// </summary>
        public IPEndPoint LocalRtpIpEndPoint { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        [DataMember]
        public string IpEndPointString
        {
            get
            {
                return IpEndPoint == null
                    ? "0.0.0.0:0"
                    : IpEndPoint.ToString();
            }
            // Unlike the other endpoint strings there is no empty-string check here: the text is
            // always handed to IpEndPointHelpers.Parse and its result is stored as returned.
            set { IpEndPoint = IpEndPointHelpers.Parse(value); }
        }

        /// <summary>
        /// IP
        /// </summary>
        [DataMember]
        public string LocalIpEndPointString
        {
            get
            {
                return LocalIpEndPoint == null
                    ? string.Empty
                    : LocalIpEndPoint.ToString();
            }
            // Empty text and a null endpoint map to each other, so an unset endpoint written by
            // the getter comes back as null instead of reaching the parser.
            set { LocalIpEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// IP
        /// </summary>
        [DataMember]
        public string RtpIpEndPointString
        {
            get
            {
                return RtpIpEndPoint == null
                    ? string.Empty
                    : RtpIpEndPoint.ToString();
            }
            // Same empty-means-null rule as the local endpoint string, applied to the remote RTP
            // endpoint.
            set { RtpIpEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// IP
        /// </summary>
        [DataMember]
        public string LocalRtpIpEndPointString
        {
            get
            {
                return LocalRtpIpEndPoint == null
                    ? string.Empty
                    : LocalRtpIpEndPoint.ToString();
            }
            // Same empty-means-null rule, applied to the local RTP endpoint.
            set { LocalRtpIpEndPoint = value.Length > 0 ? IpEndPointHelpers.Parse(value) : null; }
        }

        /// <summary>
        /// Network transport.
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
        /// Total byte transmitted.
        /// </summary>
        [DataMember]
        public long TotalByteCount { get; set; }

        /// <summary>
        /// Multicast source Ip address
        /// </summary>
        public IPAddress MulticastSourceIp { get; set; }

        /// <summary>
        /// MulticastSource ip
        /// </summary>
        [DataMember]
        public string MulticastSourceString
        {
            get
            {
                // A null address is written as the text of IPAddress.None, which is
                // 255.255.255.255.
                return MulticastSourceIp == null
                    ? IPAddress.None.ToString()
                    : MulticastSourceIp.ToString();
            }
            set
            {
                // IPAddress.Parse has no empty case, so the text written for a null address is
                // read back as IPAddress.None, not null; malformed text throws a FormatException.
                MulticastSourceIp = IPAddress.Parse(value);
            }
        }

        /// <summary>
        /// Multicast bind ip
        /// </summary>
        public IPAddress LocalBindIp { get; set; }

        /// <summary>
        /// MulticastBindIp
        /// </summary>
        [DataMember]
        public string MulticastBindIpString
        {
            get
            {
                return LocalBindIp == null
                    ? IPAddress.None.ToString()
                    : LocalBindIp.ToString();
            }
            set
            {
                // Same round trip as the multicast source: a null bind address returns as
                // IPAddress.None after deserialization.
                LocalBindIp = IPAddress.Parse(value);
            }
        }

        /// <summary>
        /// Latest rtsp events received.
        /// </summary>
        [DataMember]
        public List<IRtspEvent> LatestRtspEvents { get; set; }

        /// <summary>
        /// Video decoder
        /// </summary>
        [DataMember]
        public string Decoder { get; set; }

        /// <summary>
        /// Encoding
        /// </summary>
        [DataMember]
        public string Encoding { get; set; }

        /// <summary>
        /// Resolution
        /// </summary>
        [DataMember]
        public string Resolution { get; set; }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.AppendFormat("Session:           {0}\r\n", Session);
            str.AppendFormat("BitRate:           {0} bits/sec\r\n", BitRate);

            string ipAddress = IpEndPointString;
            if (NetworkTransport == NetworkTransports.Multicast)
            {
                ipAddress += string.Format(" (src={0})", MulticastSourceString);
            }
            str.AppendFormat("IP:                {0}\r\n", ipAddress);
            // The RTP line appears only when an RTP endpoint is set.
            if (RtpIpEndPoint != null)
            {
                str.AppendFormat("Rtp IP:            {0}\r\n", RtpIpEndPointString);
            }
            str.AppendFormat("NetworkTransport:  {0}\r\n", NetworkTransport);
            // Decoder, encoding and resolution lines are each skipped when the value is null,
            // empty or whitespace.
            if (!string.IsNullOrWhiteSpace(Decoder)) str.AppendFormat("Decoder:           {0}\r\n", Decoder);
            if (!string.IsNullOrWhiteSpace(Encoding)) str.AppendFormat("Encoding:          {0}\r\n", Encoding);
            if (!string.IsNullOrWhiteSpace(Resolution)) str.AppendFormat("Resolution:        {0}\r\n", Resolution);
            // The loss line appears only when at least one packet was lost.
            if (PacketLost > 0)
            {
                str.AppendFormat("PacketLost:        {0}\r\n", PacketLost);
            }
            // The last line has no trailing line break; the enclosing status reports add their own
            // separators after tabifying this text.
            str.AppendFormat("TotalByteCount:    {0}", TotalByteCount);

            return str.ToString();
        }
    }
}
