using Lantedor.Net.Streaming.Rtcp;
using System;

namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    ///     Custom RTCP Message sent to signal who to master the archiver for
    ///     other eligible players.
    /// </summary>
    public sealed class RtcpLostMastershipMessage : ApplicationDefined
    {
        /// <summary>
        /// Gets the Device Id
        /// </summary>
        public Guid DeviceId => this.Data == null ? Guid.Empty : new Guid(this.Data);

        /// <summary>
        ///     Initialize a new instance of the <see cref="RtcpLostMastershipMessage" /> class.
        /// </summary>
        /// <param name="applicationDefinedMessage">The application defined RTCP message.</param>
        public RtcpLostMastershipMessage(ApplicationDefined applicationDefinedMessage)
        {
            if (string.Compare(applicationDefinedMessage.Name, 0, RtcpApplicationDefined.Name, 0, 4) != 0)
            {
                throw new ArgumentException("Invalid ApplicationDefined name");
            }

            if (applicationDefinedMessage.SubType != (byte)RtcpApplicationDefined.SubType.LostMastership)
            {
                throw new ArgumentException("Invalid ApplicationDefined subtype");
            }

            this.SubType = applicationDefinedMessage.SubType;
            this.Name = applicationDefinedMessage.Name;
            this.SSRC = applicationDefinedMessage.SSRC;
            if (applicationDefinedMessage.Data != null)
            {
                this.Data = new byte[applicationDefinedMessage.Data.Length];
                Array.Copy(applicationDefinedMessage.Data, this.Data, this.Data.Length);
            }
        }

        /// <summary>
        ///     Initialize a new instance of the <see cref="RtcpLostMastershipMessage" /> class.
        /// </summary>
        /// <param name="deviceId">The id of the player that lost mastership of the archiver.</param>
        public RtcpLostMastershipMessage(Guid deviceId)
        {
            this.SubType = (byte)RtcpApplicationDefined.SubType.LostMastership;
            this.Data = deviceId.ToByteArray();
            this.Name = RtcpApplicationDefined.Name;
        }
    }
}
