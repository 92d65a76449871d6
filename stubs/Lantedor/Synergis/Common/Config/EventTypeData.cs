// Stand-in for the SDK's event-type key (the framework assembly is not here): an event type and its sub type (a custom
// event's id), equal by value.
using System;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Config
{
    public class EventTypeData : IEquatable<EventTypeData>
    {
        /// <summary>
        /// For XmlSerializer, which reads criteria holding event types.
        /// </summary>
        public EventTypeData()
        {
        }

        public EventTypeData(EventType type)
            : this((int)type, 0)
        {
        }

        public EventTypeData(int type)
            : this(type, 0)
        {
        }

        public EventTypeData(EventType type, int subType)
            : this((int)type, subType)
        {
        }

        public EventTypeData(int type, int subType)
        {
            Type = type;
            SubType = subType;
        }

        /// <summary>
        /// The event type's number (a custom event's is its id, below zero).
        /// </summary>
        [XmlAttribute]
        public int Type { get; set; }

        [XmlIgnore]
        public EventType EventType => (EventType)Type;

        [XmlAttribute]
        public int SubType { get; set; }

        public bool Equals(EventTypeData other)
        {
            return other != null && other.Type == Type && other.SubType == SubType;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as EventTypeData);
        }

        public override int GetHashCode()
        {
            return (Type * 397) ^ SubType;
        }

        public override string ToString()
        {
            return SubType == 0 ? EventType.ToString() : EventType + "." + SubType;
        }
    }
}
