using System.Runtime.Serialization;
using System.Text;
using Lantedor.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// Redirector status
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class RedirectorStatus
    {

        /// <summary>
        /// Lantedor server status.
        /// </summary>
        [DataMember]
        public LantedorServerStatus LantedorServerStatus { get; set; }

        /// <summary>
        /// LantedorService id
        /// </summary>
        [DataMember]
        public string LantedorServiceId { get; set; }

        /// <summary>
        /// Whether the application is actively being debugged.
        /// </summary>
        [DataMember]
        public bool IsDebuggerAttached { get; set; }

        /// <summary>
        /// Is Redirector regular ping registered to responsiveness watcher
        /// </summary>
        [DataMember]
        public bool IsRegisteredToResponsivenessWatcher { get; set; }

        /// <summary>
        /// Last ping ticket
        /// </summary>
        [DataMember]
        public string LastPing { get; set; }

        /// <summary>
        /// Ping duration in MilliSeconds
        /// </summary>
        [DataMember]
        public int PingDuration { get; set; }

        /// <summary>
        /// Rtsp port Number
        /// </summary>
        [DataMember]
        public int RtspPort { get; set; }

        /// <summary>
        /// Rtp port Number
        /// </summary>
        [DataMember]
        public int RtpPort { get; set; }

        /// <summary>
        /// ResponsivenessWatcherPingTimeout in Milli Second
        /// </summary>
        [DataMember]
        public int ResponsivenessWatcherPingTimeout { get; set; }

        /// <summary>
        /// ResponsivenessWatcher Timeout in Milli Second
        /// </summary>
        [DataMember]
        public int ResponsivenessWatcherTimeout { get; set; }

        /// <summary>
        /// Stream Input
        /// </summary>
        [DataMember]
        public StreamInputStatus StreamInputStatus { get; set; }

        /// <summary>
        /// Stream Output
        /// </summary>
        [DataMember]
        public StreamOutputStatus StreamOutputStatus { get; set; }

        /// <summary>
        /// Thread status
        /// </summary>
        [DataMember]
        public string ThreadStatus { get; set; }

        /// <summary>
        /// Machine Name
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// Came name of the instance of redirector (e.g. RedirectorTwo)
        /// </summary>
        [DataMember]
        public string RoleTypeName { get; set; }

        /// <summary>
        /// Determines if the limits displayed under BandwidthControl are unified (true) or segmented (false)
        /// </summary>
        [DataMember]
        public bool IsCommonBandwidthLimit { get; set; }

        /// <summary>
        /// Gets the Live Bandwidth Soft Limit.
        /// </summary>
        [DataMember]
        public decimal LiveBandwidthSoftLimit { get; set; }

        /// <summary>
        /// Gets the Live Bandwidth Hard Limit.
        /// </summary>
        [DataMember]
        public decimal LiveBandwidthHardLimit { get; set; }

        /// <summary>
        /// Gets the Playback Bandwidth Soft Limit.
        /// </summary>
        [DataMember]
        public decimal PlaybackBandwidthSoftLimit { get; set; }
        /// <summary>
        /// Gets the Playback Bandwidth Hard Limit.
        /// </summary>
        [DataMember]
        public decimal PlaybackBandwidthHardLimit { get; set; }

        /// <summary>
        /// Creates a new instance of RedirectorStatus
        /// </summary>
        public RedirectorStatus()
        {
            ThreadStatus = "Not tested";

            ResponsivenessWatcherPingTimeout = -1;
            ResponsivenessWatcherTimeout = -1;
            StreamInputStatus = new StreamInputStatus();
            StreamOutputStatus = new StreamOutputStatus();
            LantedorServerStatus = new LantedorServerStatus();
            RtspPort = -1;
        }

        /// <summary>
        /// Converts the object to a string representation.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            str.AppendFormat("RtspPort:                            {0}\r\n", RtspPort);
            str.AppendFormat("RtpPort:                             {0}\r\n", RtpPort);
            str.AppendFormat("LantedorServiceId:                    {0}\r\n", LantedorServiceId);

            str.AppendLine("LantedorServer:");
            str.AppendFormat("{0}\r\n", LantedorServerStatus.ToString().Tabify());

            str.AppendLine("StreamInput:");
            str.AppendFormat("{0}\r\n", StreamInputStatus.ToString().Tabify());

            str.AppendLine("StreamOutput:");
            str.AppendFormat("{0}\r\n", StreamOutputStatus.ToString().Tabify());

            str.AppendFormat("ThreadStatus:                        {0}\r\n", ThreadStatus);
            str.AppendFormat("LastPing:                            {0}\r\n", LastPing);
            str.AppendFormat("PingDuration:                        {0} ms\r\n", PingDuration);
            str.AppendFormat("IsRegisteredToResponsivenessWatcher: {0}\r\n", IsRegisteredToResponsivenessWatcher);
            str.AppendFormat("ResponsivenessWatcherPingTimeout:    {0} ms\r\n", ResponsivenessWatcherPingTimeout);
            str.AppendFormat("ResponsivenessWatcherTimeout:        {0} ms\r\n", ResponsivenessWatcherTimeout);
            str.AppendFormat("IsDebuggerAttached:                  {0}\r\n", IsDebuggerAttached);
            str.AppendFormat("MachineName:                         {0}\r\n", MachineName);

            str.AppendLine("BandwidthControl:");
            str.AppendFormat(" IsCommonBandwidthLimit:             {0}\r\n", IsCommonBandwidthLimit);
            str.AppendFormat(" LiveBandwidthLimit:                 {0} kbps\r\n", LiveBandwidthHardLimit);
            str.AppendFormat(" PlaybackBandwidthLimit:             {0} kbps\r\n", PlaybackBandwidthHardLimit);

            return str.ToString();
        }
    }
}
