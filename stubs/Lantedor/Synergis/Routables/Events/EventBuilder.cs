// Stand-in for the SDK's event catalogue (the framework assembly is not here): the string key that names an event
// type. The string table is not here, so the key is the event type itself (TLanguage shows it as [key]).
using System;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    public static class EventBuilder
    {
        public static Enum GetName(EventType eventType)
        {
            return eventType;
        }

        public static Enum GetName(EventTypeData eventTypeData)
        {
            return eventTypeData.EventType;
        }

        /// <summary>
        /// The event types the system raises (every member of EventType but the markers Invalid, NoEvent, NotSpecified and
        /// All), shown by default in the normal-priority colour.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<EventDefinition> Events
        {
            get
            {
                foreach (EventType type in Enum.GetValues(typeof(EventType)))
                {
                    if (type != EventType.Invalid && type != EventType.NoEvent && type != EventType.NotSpecified && type != EventType.All)
                    {
                        yield return new EventDefinition(type, 0, "#800088FF");
                    }
                }
            }
        }

        /// <summary>
        /// The image of an event type: the catalogue key of the type's name, else the generic event image.
        /// </summary>
        public static SmallImage GetIcon(EventType eventType)
        {
            return Enum.TryParse(eventType.ToString(), out SmallImage image) ? image : SmallImage.Event;
        }

        /// <summary>Whether an event type is shown to users (the markers Invalid, NoEvent, NotSpecified and All are not).</summary>
        public static bool IsVisible(EventTypeData eventTypeData)
        {
            EventType type = eventTypeData.EventType;
            return type != EventType.Invalid && type != EventType.NoEvent && type != EventType.NotSpecified && type != EventType.All;
        }

        /// <summary>The string key that names an event type and sub type (the sub type's own key when it has one).</summary>
        public static Enum GetSubtypeName(EventTypeData eventTypeData)
        {
            return GetName(eventTypeData);
        }

        /// <summary>
        /// Builds an event of the type; a new event gets an id of its own.
        /// </summary>
        public static Event Build(EventType eventType, bool isNew)
        {
            return new Event(eventType) { Id = isNew ? Guid.NewGuid() : Guid.Empty };
        }

        /// <summary>
        /// Builds an event of the type and sub type; null when the catalogue has no such sub type for the type.
        /// </summary>
        public static Event Build(EventType eventType, int subType, bool isNew)
        {
            foreach (EventDefinition definition in Events)
            {
                if (definition.Type == eventType && definition.SubType == subType)
                {
                    return Build(eventType, isNew);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds one event of the type for each sub type the catalogue has for it.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Event> BuildAllEvents(EventType eventType)
        {
            foreach (EventDefinition definition in Events)
            {
                if (definition.Type == eventType)
                {
                    yield return Build(eventType, false);
                }
            }
        }

        /// <summary>
        /// The string key that names an event type (all its sub types together).
        /// </summary>
        public static Enum GetTypeName(EventType eventType)
        {
            return GetName(eventType);
        }
    }
}
