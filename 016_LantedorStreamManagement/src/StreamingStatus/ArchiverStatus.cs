using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantedor.Diagnostics.Performance;
using Lantedor.StreamManagement.StreamingStatus.RtspEvents;
using Lantedor.StreamManagement.Configuration;
using Lantedor.Synergis.Common.Enumerations;
using System.Text;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// Archiver status
    /// </summary>
    [DataContract]
    public class ArchiverStatus
    {
        /// <summary>
        /// Status
        /// </summary>
        public enum States
        {
            Ok,
            NoSuchEntity,
            Timeout,
            UnexpectedError
        }

        /// <summary>
        /// Bit rate in kb/sec.
        /// </summary>
        [DataMember]
        public double BitRate { get; set; }

        /// <summary>
        /// IP.
        /// </summary>
        [DataMember]
        public string IP { get; set; }

        /// <summary>
        /// Machine name.
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// Archiver role Guid.
        /// </summary>
        [DataMember]
        public Guid ServerId { get; set; }

        /// <summary>
        /// Name of the database in use (not populated on client side).
        /// </summary>
        [DataMember]
        public string DatabaseName { get; set; }

        /// <summary>
        /// Rtsp port number.
        /// </summary>
        [DataMember]
        public int RtspPort { get; set; }

        /// <summary>
        /// Whether redirected or not.
        /// </summary>
        [DataMember]
        public bool Redirected { get; set; }

        /// <summary>
        /// Redirection end point.
        /// </summary>
        [DataMember]
        public string RedirectionEndPoint { get; set; }

        /// <summary>
        /// Redirection transport.
        /// </summary>
        [DataMember]
        public StreamConnectionType RedirectionTransport { get; set; }

        /// <summary>
        /// The Rtsp session identifier
        /// </summary>
        [DataMember]
        public string Session { get; set; }

        /// <summary>
        /// Stream output end point.
        /// </summary>
        [DataMember]
        public string StreamEndPoint { get; set; }

        /// <summary>
        /// Type of stream transport.
        /// </summary>
        [DataMember]
        public StreamConnectionType Transport { get; set; }

        /// <summary>
        /// Whether the stream is a playback stream or a live stream.
        /// </summary>
        [DataMember]
        public bool IsLive { get; set; }

        /// <summary>
        /// PTZ Command.
        /// </summary>
        [DataMember]
        public string LastPtzCommandTypeReceived { get; set; }

        /// <summary>
        /// Whether the stream got an error preventing it from reading the inputs.
        /// </summary>
        [DataMember]
        public States State { get; set; }

        /// <summary>
        /// Packet that were not transmitted.
        /// </summary>
        [DataMember]
        public uint PacketLost { get; set; }

        /// <summary>
        /// Latest rtsp events received.
        /// </summary>
        [DataMember]
        public List<IRtspEvent> LatestRtspEvents { get; set; }

        /// <summary>
        /// List of performance results as performed by Archiver.
        /// </summary>
        [DataMember]
        public List<PerformanceResult> PerformanceResults { get; set; }

        /// <summary>
        /// The video file currently playing.
        /// Could be the full path or simply the file name.
        /// </summary>
        [DataMember]
        public string PlaybackFileName { get; set; }

        /// <summary>
        /// Whether the strean is RTP secure.
        /// </summary>
        [DataMember]
        public bool IsSecure { get; set; }

        /// <summary>
        /// Creates a new instance of <see cref="ArchiverStatus"/>.
        /// </summary>
        public ArchiverStatus()
        {
            Session = string.Empty;
            IP = string.Empty;
            Transport = default(StreamConnectionType);
            StreamEndPoint = string.Empty;
            RedirectionTransport = default(StreamConnectionType);
            RedirectionEndPoint = string.Empty;
            LastPtzCommandTypeReceived = string.Empty;
            IsLive = true;
            State = States.Ok;
            DatabaseName = string.Empty;
            IsSecure = false;

            try
            {
                MachineName = StatusConfiguration.Instance.ShowMachineInfo ? Environment.MachineName : string.Empty;
            }
            catch
            {
                //  not having the machine name is not a problem, continue execution
            }

            RtspPort = 0;
        }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.AppendFormat("State:                   {0}\r\n", State);
            str.AppendFormat("Session:                 {0}\r\n", Session);

            switch (State)
            {
                case States.Ok:
                    str.AppendFormat("IP:                      {0}\r\n", IP);
                    if (IsLive)
                    {
                        str.AppendFormat("BitRate:                 {0} kbps/sec\r\n", BitRate);
                        str.AppendFormat("Transport:               {0}\r\n", Transport);
                        str.AppendFormat("StreamEndPoint:          {0}\r\n", StreamEndPoint);
                        str.AppendFormat("Redirected:              {0}\r\n", Redirected);
                        str.AppendFormat("RedirectionTransport:    {0}\r\n", RedirectionTransport);
                        str.AppendFormat("RedirectionEndPoint:     {0}\r\n", RedirectionEndPoint);
                        str.AppendFormat("LastPtzCommandReceived:  {0}\r\n", LastPtzCommandTypeReceived);
                        str.AppendFormat("PacketLost:              {0}\r\n", PacketLost);
                        str.AppendFormat("IsSecure:                {0}\r\n", IsSecure);
                    }
                    else
                    {
                        str.AppendFormat("Transport:               {0}\r\n", Transport);
                        if (!string.IsNullOrEmpty(PlaybackFileName))
                        {
                            str.AppendLine("Playback file: ");
                            str.AppendFormat("{0}", PlaybackFileName);
                        }
                    }
                    break;
                case States.NoSuchEntity:
                    str.AppendFormat("IP:                      {0}\r\n", IP);
                    break;
            }

            return str.ToString();
        }
    }
}
