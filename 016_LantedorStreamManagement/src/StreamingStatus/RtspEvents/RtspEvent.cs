using System;
using System.Runtime.Serialization;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Latest rtsp events.
    /// </summary>
    [DataContract]
    public class RtspEvent : IRtspEvent
    {
        /// <summary>
        /// Used to distinguish different kinds of request.
        /// </summary>
        public enum RequestType
        {
            /// <summary>
            /// No specification.
            /// </summary>
            None,

            /// <summary>
            /// Sent to the client.
            /// </summary>
            Sent,

            /// <summary>
            /// Received from the client.
            /// </summary>
            Received,

            /// <summary>
            /// Request is queued to be sent.
            /// </summary>
            Queued
        }

        [DataMember]
        private readonly string m_message;

        [DataMember]
        private readonly DateTime m_timeStamp;

        [DataMember]
        private readonly RequestType m_requestType;

        /// <summary>
        /// Rtsp message
        /// </summary>
        public string Message
        {
            get { return m_message; }
        }

        /// <summary>
        /// Event time stamp.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return m_timeStamp; }
        }

        /// <summary>
        /// Name of the event.
        /// </summary>
        public virtual string EventName
        {
            get
            {
                var type = GetType();

                if (type != typeof(RtspEvent) && type.Name.EndsWith("Event"))
                {
                    var name = type.Name;
                    return name.Substring(0, name.Length - "Event".Length);
                }
                return "Other";
            }
        }

        /// <summary>
        /// Create a new instance of RtspEvent
        /// </summary>
        protected RtspEvent(string message, DateTime timeStamp, RequestType requestType)
        {
            m_message = message;
            m_timeStamp = timeStamp;
            m_requestType = requestType;
        }

        /// <summary>
        /// Create a new instance of RtspEvent.
        /// </summary>
        protected RtspEvent(string message)
            : this(message, DateTime.UtcNow, RequestType.None)
        {
        }

        /// <summary>
        /// Create a new instance of RtspEvent
        /// </summary>
        protected RtspEvent(string message, RequestType requestType)
            : this(message, DateTime.UtcNow, requestType)
        {
        }

        /// <summary>
        /// Convert to readable string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0,15} on {1,21} : {2}",
                m_requestType,
                Utilities.ToLogTime(TimeStamp, true),
                Message);
        }
    }
}
