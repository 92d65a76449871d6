/*
 * Describes one recorded time range of a source, carried through DataContract serialization with
 * the base class's archiver, database and source ids. It acts as an IDateTimeRange, so range
 * helpers and sorting can use it, and its ordering is delegated to DateTimeRange's comparison.
 * After deserialization, RepairOnPostDeserialize fills in the source type and unique source that
 * older data lacks.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A recorded sequence of a source: the time range it covers, whether it is encrypted, and
    /// whether the archiver or the unit serves it.
    /// </summary>
    [DataContract]
    public class Sequence : ArchiverPersistenceData<Sequence>, IDateTimeRange, IComparable
    {
        [DataMember]
        public DateTime StartTime { get; set; }

        [DataMember]
        public DateTime EndTime { get; set; }

        [DataMember]
        public bool Encrypted { get; set; }

        [DataMember]
        public SequenceSourceType SequenceSourceType { get; set; }

        [DataMember]
        public Source UniqueSource { get; set; }

        /// <summary>
        /// Computed from the two times, so XmlSerializer skips it; it is negative when EndTime
        /// precedes StartTime.
        /// </summary>
        [XmlIgnore]
        public TimeSpan SpanBetweenBoundaries => EndTime - StartTime;

        public Sequence()
        {
        }

        public Sequence(Sequence copy)
        {
            // The base-class ids are copied as well, so the copy keeps the same archiver, database
            // row and source.
            ArchiverGuid = copy.ArchiverGuid;
            DatabaseId = copy.DatabaseId;
            SourceGuid = copy.SourceGuid;
            StartTime = copy.StartTime;
            EndTime = copy.EndTime;
            Encrypted = copy.Encrypted;
            SequenceSourceType = copy.SequenceSourceType;
            UniqueSource = copy.UniqueSource;
        }

        public bool ContainsTime(DateTime dateTime)
        {
            // Both ends are included: a sequence from 10:00 to 10:05 contains 10:05 itself.
            return dateTime >= StartTime && dateTime <= EndTime;
        }

        public bool ContainsRange(IDateTimeRange range)
        {
            // A null range gives false; otherwise both ends of the range must fall within this
            // sequence, inclusive.
            return range != null && range.StartTime >= StartTime && range.EndTime <= EndTime;
        }

        public int CompareTo(IDateTimeRange other)
        {
            return DateTimeRange.DateTimeRangeComparison(this, other);
        }

        public int CompareTo(object obj)
        {
            // An object that is not a range reaches the comparison as null.
            return CompareTo(obj as IDateTimeRange);
        }

        /// <summary>
        /// Sequences written before N-Stream carry neither their source nor who serves them: they
        /// are archiver sequences of their source guid.
        /// </summary>
        protected override void RepairOnPostDeserialize()
        {
            if (SequenceSourceType == SequenceSourceType.Undefined)
            {
                SequenceSourceType = SequenceSourceType.Archiver;
            }

            if (UniqueSource == null)
            {
                UniqueSource = new Source { SourceGuid = SourceGuid, ArchiverGuid = ArchiverGuid };
            }
        }

        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool detailed)
        {
            // Encryption adds " (E)"; the detailed form also appends the source type and the
            // source guid.
            return string.Format("{0} -> {1}{2}{3}", Utilities.ToLogTime(StartTime, detailed), Utilities.ToLogTime(EndTime, detailed),
                Encrypted ? " (E)" : string.Empty, detailed ? " " + SequenceSourceType + " " + SourceGuid : string.Empty);
        }
    }
}
