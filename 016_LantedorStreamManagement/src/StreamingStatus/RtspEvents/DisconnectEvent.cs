using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Disconnect rtsp event.
    /// </summary>
    [DataContract]
    public class DisconnectEvent : RtspEvent
    {
        /// <summary>
        /// Create a new instance of DisconnectEvent
        /// </summary>
        public DisconnectEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
