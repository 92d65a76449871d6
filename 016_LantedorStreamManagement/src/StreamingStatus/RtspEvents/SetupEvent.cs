/*
 * A serializable RTSP event record for a setup request, named "Setup" by the base class.
 */
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Setup rtsp event.
    /// </summary>
    [DataContract]
    public class SetupEvent : RtspEvent
    {
        /// <summary>
        /// The base constructor stamps the event with the current UTC time.
        /// </summary>
        public SetupEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
