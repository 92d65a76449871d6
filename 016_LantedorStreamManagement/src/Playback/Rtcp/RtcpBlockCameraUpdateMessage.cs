using Lantedor.Net.Streaming.Rtcp;
using System;

namespace Lantedor.StreamManagement.Playback.Rtcp
{
    /// <summary>
    /// Custom message used to send the camera blocking requests
    /// </summary>
    public class RtcpBlockCameraUpdateMessage : ApplicationDefined
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RtcpBlockCameraUpdateMessage"/> class.
        /// </summary>
        public RtcpBlockCameraUpdateMessage()
            : base()
        {
            this.SubType = (byte)RtcpApplicationDefined.SubType.BlockCameraUpdate;
            this.Name = RtcpApplicationDefined.Name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RtcpBlockCameraUpdateMessage"/> class.
        /// </summary>
        /// <param name="app"> Application defined message </param>
        public RtcpBlockCameraUpdateMessage(ApplicationDefined app)
        {
            if (string.Compare(app.Name, 0, RtcpApplicationDefined.Name, 0, 4) != 0)
            {
                throw new ArgumentException("Invalid ApplicationDefined name");
            }

            if (app.SubType != (byte)RtcpApplicationDefined.SubType.BlockCameraUpdate)
            {
                throw new ArgumentException("Invalid ApplicationDefined subtype");
            }

            this.Name = app.Name;
            this.SubType = app.SubType;
            this.SSRC = app.SSRC;
        }
    }
}
