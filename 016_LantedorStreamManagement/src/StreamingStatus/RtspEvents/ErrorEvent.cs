using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Error rtsp event.
    /// </summary>
    [DataContract]
    public class ErrorEvent : RtspEvent
    {
        /// <summary>
        /// Create a new instance of ErrorEvent
        /// </summary>
        public ErrorEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
