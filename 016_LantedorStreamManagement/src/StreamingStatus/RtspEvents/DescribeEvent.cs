using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Describe rtsp event.
    /// </summary>
    [DataContract]
    public class DescribeEvent : RtspEvent
    {
        /// <summary>
        /// Create a new instance of DescribeEvent
        /// </summary>
        public DescribeEvent(string message, RequestType requestType)
            : base(message, requestType)
        {
        }
    }
}
