using System;
using System.Runtime.Serialization;

namespace Lantedor.StreamManagement.StreamingStatus.RtspEvents
{
    /// <summary>
    /// Describes events that can happen while a stream session is initiated by a client.
    /// </summary>
    public interface IRtspEvent
    {
        [DataMember]
        string Message { get; }

        [DataMember]
        DateTime TimeStamp { get; }

        [DataMember]
        string EventName { get; }
    }
}
