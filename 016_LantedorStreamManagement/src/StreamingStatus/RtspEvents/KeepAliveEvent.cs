using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// KeepAlive rtsp event.
    /// </summary>
    [DataContract]
    public class KeepAliveEvent : RtspEvent
    {
        /// <summary>
        /// Create a new instance of KeepAliveEvent
        /// </summary>
        public KeepAliveEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
