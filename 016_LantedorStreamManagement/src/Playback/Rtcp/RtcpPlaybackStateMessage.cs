using Lantedor.Net.Streaming.Rtcp;
using System;

namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// Application defined message, sent by the player to the archiver when it sends an updates its playbackstate explicitly.
    /// </summary>
    public sealed class RtcpPlaybackStateMessage : ApplicationDefined
    {
        /// <summary>
        /// Gets the playback state contained in the message.
        /// </summary>
        public ArchiverPlaybackState State
        {
            get
            {
                var state = ArchiverPlaybackState.Undefined;
                if (this.Data != null)
                {
                    Enum.TryParse<ArchiverPlaybackState>(this.Data[0].ToString(), out state);
                }

                return state;
            }
        }

        /// <summary>
        ///     Initialize a new instance of the <see cref="RtcpPlaybackStateMessage" /> class.
        /// </summary>
        /// <param name="applicationDefinedMessage">The application defined RTCP message.</param>
        public RtcpPlaybackStateMessage(ApplicationDefined applicationDefinedMessage)
        {
            if (string.Compare(applicationDefinedMessage.Name, 0, RtcpApplicationDefined.Name, 0, 4) != 0)
            {
                throw new ArgumentException("Invalid ApplicationDefined name");
            }

            if (applicationDefinedMessage.SubType != (byte)RtcpApplicationDefined.SubType.PlaybackStateUpdate)
            {
                throw new ArgumentException("Invalid ApplicationDefined subtype");
            }

            this.SubType = applicationDefinedMessage.SubType;
            this.Name = applicationDefinedMessage.Name;
            this.SSRC = applicationDefinedMessage.SSRC;
            if (applicationDefinedMessage.Data != null)
            {
                this.Data = new byte[] { applicationDefinedMessage.Data[0] };
            }
        }

        /// <summary>
        ///     Initialize a new instance of the <see cref="RtcpPlaybackStateMessage" /> class.
        /// </summary>
        public RtcpPlaybackStateMessage(ArchiverPlaybackState state)
        {
            this.SubType = (byte)RtcpApplicationDefined.SubType.PlaybackStateUpdate;
            this.Data = new byte[] { (byte)state };
            this.Name = RtcpApplicationDefined.Name;
        }
    }
}
