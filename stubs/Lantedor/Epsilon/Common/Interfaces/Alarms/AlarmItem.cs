// Stand-in for the alarm monitoring of the client shell (the host framework is not here): an active alarm instance as
// the alarm service lists it: the alarm entity, its instance number, its source, state and trigger time. Two items of the
// same instance are equal.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Epsilon.Common.Interfaces.Alarms
{
    public class AlarmItem : IEquatable<AlarmItem>
    {
        /// <summary>
        /// The instance number of the alarm.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The alarm entity.
        /// </summary>
        public Guid UniqueId { get; set; }

        /// <summary>
        /// The entity that triggered the alarm.
        /// </summary>
        public Guid Source { get; set; }

        public AlarmState State { get; set; }

        public DateTime TriggerTime { get; set; }

        /// <summary>
        /// The time of the event that triggered the alarm.
        /// </summary>
        public DateTime EventTime { get; set; }

        /// <summary>
        /// The alarm as the fields of an event, as the map items and tiles read them.
        /// </summary>
        public FieldsCollection ToFields()
        {
            var fields = new FieldsCollection();
            fields["AlarmGuid"] = UniqueId;
            fields["AlarmInstanceId"] = Id;
            fields["AlarmSourceGuid"] = Source;
            fields["SourceEntityGuid"] = Source;
            fields["AlarmState"] = State;
            fields["EventTimestamp"] = TriggerTime;
            return fields;
        }

        public bool Equals(AlarmItem other)
        {
            return other != null && other.Id == Id && other.UniqueId == UniqueId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AlarmItem);
        }

        public override int GetHashCode()
        {
            return Id ^ UniqueId.GetHashCode();
        }
    }
}
