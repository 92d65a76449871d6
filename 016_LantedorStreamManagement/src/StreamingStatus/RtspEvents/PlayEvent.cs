using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Play rtsp event.
    /// </summary>
    [DataContract]
    public class PlayEvent : RtspEvent
    {
        /// <summary>
        /// Create a new instance of PlayEvent.
        /// </summary>
        public PlayEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
