/*
 * Represents one recorded archive event as a value made of a note, a timestamp, a type, an integer
 * value and an XML payload, serialized both by data contract and by XML. Equals, GetHashCode and
 * CompareTo all work from the same five fields. So two separately built events with identical
 * fields count as equal and compare as 0.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantedor.Utils;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// XML serialization writes this class under the root element Event2, not under its class name.
    /// </summary>
    [DataContract, XmlRoot("Event2")]
    public class Event : ArchiverPersistenceData<Event>, IG64Event, IComparable
    {
        /////////////////////////////////////////////////////////////////

        [DataMember]
        public string Note
        {
            get;
            set;
        }

        [DataMember]
        public DateTime Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// Kept out of XML; TypeInt carries the same value as a plain integer in both serializers.
        /// </summary>
        [XmlIgnore]
        public ArchiverEventType Type
        {
            get;
            set;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DataMember]
        public int TypeInt
        {
            get
            {
                return (int)Type;
            }
            set
            {
                // Any integer is accepted, including values that match no named enum member.
                Type = (ArchiverEventType)value;
            }
        }

        [DataMember]
        public int Value
        {
            get;
            set;
        }

        [DataMember]
        public string XmlData
        {
            get;
            set;
        }

        /////////////////////////////////////////////////////////////////

        public Event()
        {
        }

        public Event(ArchiverEventType type, DateTime timestamp, int value, string note, string xmlData)
        {
            Type = type;
            Timestamp = timestamp;
            Value = value;
            Note = note;
            XmlData = xmlData;
        }
        
        /////////////////////////////////////////////////////////////////

        public int CompareTo(object obj)
        {
            // A null argument always sorts before this event.
            if (obj == null)
                return 1;

            var other = obj as Event;
            if (other == null)
                return GetHashCode().CompareTo(obj.GetHashCode());

            int result = Timestamp.CompareTo(other.Timestamp);
            if (result == 0)
                result = ((int)Type).CompareTo((int)other.Type);
            if (result == 0)
                result = Value.CompareTo(other.Value);
            if (result == 0)
                result = string.CompareOrdinal(Note, other.Note);
            if (result == 0)
                result = string.CompareOrdinal(XmlData, other.XmlData);
            return result;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            
            if (ReferenceEquals(this, obj))
                return true;

            // Requires the exact runtime type, so an instance of a derived class never equals a
            // plain Event.
            return obj.GetType() == GetType() && Equals((Event)obj);
        }
      
        public override int GetHashCode()
        {
            // Overflow from the multiply steps wraps instead of throwing, and null strings
            // contribute 0.
            unchecked
            {
                int hashCode = Note != null ? Note.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ Timestamp.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)Type;
                hashCode = (hashCode * 397) ^ Value;
                hashCode = (hashCode * 397) ^ (XmlData != null ? XmlData.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override string ToString()
        {
            return Utilities.ToLogTime(Timestamp) + "-> " + Type + " (Val=" + Value + " Note=" + Note + ")";
        }

        /////////////////////////////////////////////////////////////////

        protected bool Equals(Event other)
        {
            // Strings compare ordinally, and null equals only null.
            return string.Equals(Note, other.Note) && Timestamp.Equals(other.Timestamp) && Type == other.Type && Value == other.Value && string.Equals(XmlData, other.XmlData);
        }
    }
}
