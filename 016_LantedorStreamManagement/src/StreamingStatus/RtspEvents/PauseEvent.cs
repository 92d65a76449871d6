/*
 * A serializable RTSP event record for a pause request, named "Pause" by the base class.
 */
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Pause rtsp event.
    /// </summary>
    [DataContract]
    public class PauseEvent : RtspEvent
    {
        /// <summary>
        /// The base constructor stamps the event with the current UTC time.
        /// </summary>
        public PauseEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
