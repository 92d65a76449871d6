/*
 * Older event search criteria, written to XML under EventSearchCriteria, which adds an event type
 * list to the shared time-range fields. It is built from the current EventSearchCriteria when
 * downgrading. Upgrade turns it back into one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Video.IO;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
    [XmlRoot("EventSearchCriteria")]
    public class EventSearchCriteria5_2 : DateTimeSearchCriteria5_2
    {
        #region Properties

        /// <summary>
        /// Becomes true only when TypesArray receives a non-null array, and it is never reset to
        /// false.
        /// </summary>
        public bool IsTypeSet { get; set; }

        [XmlElement("Types")]
        private List<ArchiverEventType> m_types;

        [XmlElement("Types")]
        public ArchiverEventType[] TypesArray
        {
            get
            {
                // Returns a new array on each call, so changing it leaves the stored list
                // unchanged; it returns null when no types were set.
                return m_types == null ? null : m_types.ToArray();
            }
            set
            {
                // A null assignment is ignored and keeps any earlier list.
                if (value != null)
                {
                    m_types = new List<ArchiverEventType>(value);
                    IsTypeSet = true;
                }
            }
        }

        #endregion

        #region Constructors

        public EventSearchCriteria5_2() { }

        public EventSearchCriteria5_2(EventSearchCriteria eventSearchCriteria)
        {
            DateTimeAscending = eventSearchCriteria.DateTimeAscending;
            DateTimePrecision = eventSearchCriteria.DateTimePrecision;
            DateTimePrecisionInMilliseconds = eventSearchCriteria.DateTimePrecisionInMilliseconds;
            EndTime = eventSearchCriteria.EndTime;
            EndTimeSearchComparison = eventSearchCriteria.EndTimeSearchComparison;
            MaximumResultsCount = eventSearchCriteria.MaximumResultsCount;
            // The current SourceCollection becomes Source in the older format.
            Source = eventSearchCriteria.SourceCollection;
            StartTime = eventSearchCriteria.StartTime;
            StartTimeSearchComparison = eventSearchCriteria.StartTimeSearchComparison;
            StartTimeUpperLimit = eventSearchCriteria.StartTimeUpperLimit;
            StartTimeUpperLimitSearchComparison = eventSearchCriteria.StartTimeUpperLimitSearchComparison;
            // The source's Types must not be null, since ToArray is called on it.
            TypesArray = eventSearchCriteria.Types.ToArray();
        }

        #endregion

        #region Methods

        public override QueryCriteria Upgrade()
        {
            // Criteria read without a Types element are upgraded with an empty type list.
            return new EventSearchCriteria(Source)
                   {
                       DateTimeAscending = DateTimeAscending,
                       MaximumResultsCount = MaximumResultsCount,
                       DateTimePrecision = DateTimePrecision,
                       DateTimePrecisionInMilliseconds = DateTimePrecisionInMilliseconds,
                       EndTime = EndTime,
                       EndTimeSearchComparison = EndTimeSearchComparison,
                       StartTime = StartTime,
                       StartTimeSearchComparison = StartTimeSearchComparison,
                       StartTimeUpperLimit = StartTimeUpperLimit,
                       StartTimeUpperLimitSearchComparison = StartTimeUpperLimitSearchComparison,
                       Types = new List<ArchiverEventType>(TypesArray ?? new ArchiverEventType[0])
                   };
        }

        #endregion
    }
}
