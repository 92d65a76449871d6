// Stand-in for the directory server's client API (not available here): an event that the directory raised on one of its entities.
using System;

namespace Lantedor.Sdk
{
    public class EventReceivedEventArgs : EventArgs
    {
        public EventReceivedEventArgs(Guid sourceGuid, EventType eventType, DateTime timestamp)
        {
            SourceGuid = sourceGuid;
            EventType = eventType;
            Timestamp = timestamp;
        }

        public Guid SourceGuid { get; }

        public EventType EventType { get; }

        public DateTime Timestamp { get; }
    }
}
