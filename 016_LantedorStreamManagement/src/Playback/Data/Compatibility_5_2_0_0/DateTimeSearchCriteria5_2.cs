/*
 * Shared time-range fields for the older event and sequence criteria: an end time, a start time
 * and an upper limit on start time, each with its own comparison, plus a precision.
 */
using System;
using System.Xml.Serialization;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
    public abstract class DateTimeSearchCriteria5_2 : QueryCriteria5_2
    {
        public DateTime EndTime
        {
            get; set;
        }

        public SearchComparison EndTimeSearchComparison
        {
            get; set;
        }

        public DateTime StartTime
        {
            get; set;
        }

        public SearchComparison StartTimeSearchComparison
        {
            get; set;
        }

        public DateTime StartTimeUpperLimit
        {
            get;
            set;
        }

        public SearchComparison StartTimeUpperLimitSearchComparison
        {
            get; set;
        }

        [XmlIgnore]
        public TimeSpan DateTimePrecision
        {
            get; set;
        }

        /// <summary>
        /// Carries DateTimePrecision in XML as a millisecond double under the element
        /// DateTimePrecision. For example, 1.5 seconds is written as 1500 and read back as the same
        /// TimeSpan.
        /// </summary>
        [XmlElement("DateTimePrecision")]
        public double DateTimePrecisionInMilliseconds
        {
            get
            {
                return DateTimePrecision.TotalMilliseconds;
            }
            set
            {
                DateTimePrecision = TimeSpan.FromMilliseconds(value);
            }
        }
    }
}
