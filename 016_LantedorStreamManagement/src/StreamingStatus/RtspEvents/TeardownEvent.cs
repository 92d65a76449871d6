using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Teardown rtsp event.
    /// </summary>
    [DataContract]
    public class TeardownEvent : RtspEvent
    {
        /// <summary>
        /// Create a new instance of TeardownEvent
        /// </summary>
        public TeardownEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
