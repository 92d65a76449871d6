// Stand-in for the SDK's routable event (the framework assembly is not here): an event of a type, raised by an entity of an
// application at a time.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Events
{
    public class Event
    {
        public Event(EventType type)
        {
            Type = type;
        }

        /// <summary>
        /// The event's own id (empty until one is given).
        /// </summary>
        public Guid Id { get; set; }

        public EventType Type { get; }

        /// <summary>
        /// The string key that names the event.
        /// </summary>
        public Enum EventName => EventBuilder.GetName(Type);

        public Guid SourceApplication { get; set; }

        public Guid SourceEntity { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The event as fields: its type, source entity and time.
        /// </summary>
        public Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection GetFields()
        {
            var fields = new Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection();
            fields["EventType"] = Type;
            fields["SourceEntityGuid"] = SourceEntity;
            fields["EventTimestamp"] = Timestamp;
            return fields;
        }

        /// <summary>
        /// The entity types that raise events of the type (see TEntityHelper.GetEntityTypeEvents): those whose name
        /// starts the event type's name. A new collection each time.
        /// </summary>
        public IEntityTypeCollection SourceEntityTypes
        {
            get
            {
                var result = new EntityTypeCollection();
                string name = Type.ToString();
                foreach (EntityType entityType in Enum.GetValues(typeof(EntityType)))
                {
                    if (name.StartsWith(entityType.ToString(), StringComparison.Ordinal) && !result.Contains(entityType))
                    {
                        result.Add(entityType);
                    }
                }
                return result;
            }
        }
    }
}
