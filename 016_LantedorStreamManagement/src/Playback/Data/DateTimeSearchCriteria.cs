/*
 * Adds time-window settings to the shared search settings: a start bound, an end bound and an
 * upper limit on start times, each with its own comparison, plus a precision margin. The Set
 * methods rebuild each given time from its parts down to the millisecond before storing it. The
 * SetStartTimeRange overloads fill the start bound and the upper limit in one call. Sentinels mark
 * bounds that are not set: DateTime.MinValue for the start and the upper limit, DateTime.MaxValue
 * for the end, each with SearchComparison.Invalid. The precision is kept as a TimeSpan in code but
 * is written to XML as milliseconds.
 */
using System;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// Searching Source that by default return oldest first
    /// </summary>
    public abstract class DateTimeSearchCriteria : QueryCriteria
    {

        /// <summary>
        /// Gets or sets the maximum time up to which to search when searching on duration.
        /// </summary>
        /// <value>Date and time.</value>
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Gets or sets search comparison type to use when SortDateTimeAscending is set.
        /// </summary>
        /// <value>Comparison type to apply when comparing search criteria to values in database. Only Less and LessOrEqual are valid here.</value>
        public SearchComparison EndTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the EndTime criteria must be used during searching.
        /// </summary>
        /// <value>True if criteria is to be used.</value>
        [XmlIgnore]
        public bool IsEndTimeSet => this.EndTime < DateTime.UtcNow;

        /// <summary>
        /// Gets or sets the minimum time from which to start searching when searching on duration.
        /// </summary>
        /// <value>Date and time.</value>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Gets or sets search comparison type to use when SortDateTimeAscending is set.
        /// </summary>
        /// <value>Comparison type to apply when comparing search criteria to values in database. Only Greater and GreaterOrEqual are valid here.</value>
        public SearchComparison StartTimeSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the StartTime criteria must be used during searching.
        /// </summary>
        /// <value>True if criteria is to be used.</value>
        [XmlIgnore]
        public bool IsStartTimeSet => this.StartTime != DateTime.MinValue;

        /// <summary>
        /// Gets or sets the time up to which a source item can start (Used to filter plan sequences).
        /// </summary>
        /// <value>If set, query will return all sources that start in between User StartTime and StartTimeUpperLimit. (not set when MinValue). </value>
        public DateTime StartTimeUpperLimit { get; set; }

        /// <summary>
        /// Gets or sets search comparison type to use when SortDateTimeAscending is set.
        /// </summary>
        /// <value>
        /// Comparison type to apply when comparing search criteria to values in database.
        /// Only Less and LessOrEqual are valid here.
        /// </value>
        public SearchComparison StartTimeUpperLimitSearchComparison { get; set; }

        /// <summary>
        /// Gets or sets the margin of error to consider when searching on date boundaries.
        /// </summary>
        /// <value>The default is 1 second.  This ensures all ms of a seconds are consider in search.</value>
        [XmlIgnore]
        public TimeSpan DateTimePrecision { get; set; }

        /// <summary>
        /// Gets or sets the margin of error to consider when searching on date boundaries.
        /// </summary>
        /// <value>The default is 1 second.</value>
        [XmlElement("DateTimePrecision")]
        public double DateTimePrecisionInMilliseconds
        {
            get
            {
                // The default one-second precision is written to XML as 1000.
                return DateTimePrecision.TotalMilliseconds;
            }
            set
            {
                // Reading 1500 from XML gives a precision of one and a half seconds.
                DateTimePrecision = TimeSpan.FromMilliseconds(value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the DateTimeSearchCriteria class.
        /// </summary>
        /// <param name="sourceColl">Instance id of the source collection.</param>
        /// <param name="filter">Specific filters in the search</param>
        protected DateTimeSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null) : base(sourceColl, filter)
        {
            // Every bound starts at its sentinel with an Invalid comparison. IsStartTimeSet is
            // false while StartTime is MinValue, and IsEndTimeSet is false while EndTime is
            // MaxValue, because MaxValue is never earlier than UtcNow.
            StartTime = DateTime.MinValue;
            StartTimeSearchComparison = SearchComparison.Invalid;
            EndTime = DateTime.MaxValue;
            EndTimeSearchComparison = SearchComparison.Invalid;
            StartTimeUpperLimit = DateTime.MinValue;
            StartTimeUpperLimitSearchComparison = SearchComparison.Invalid;
            DateTimePrecision = new TimeSpan(0, 0, 0, 1);  // Default precision when searching on dates is 1 second, which makes for no ms in db and results.
        }

        /// <summary>
        /// Initializes a new instance of the Query Criteria Class.
        /// </summary>
        /// <param name="copy">Query Criteria to copy.</param>
        protected DateTimeSearchCriteria(QueryCriteria copy) : base(copy)
        {
            // Only the shared fields come from copy, through the base constructor. The time bounds
            // and the precision are reset to the same defaults as in the other constructor, even
            // when copy is itself a DateTimeSearchCriteria.
            StartTime = DateTime.MinValue;
            StartTimeSearchComparison = SearchComparison.Invalid;
            EndTime = DateTime.MaxValue;
            EndTimeSearchComparison = SearchComparison.Invalid;
            StartTimeUpperLimit = DateTime.MinValue;
            StartTimeUpperLimitSearchComparison = SearchComparison.Invalid;
            DateTimePrecision = new TimeSpan(0, 0, 0, 1);  // Default precision when searching on dates is 1 second, which makes for no ms in db and results.
        }

        /// <summary>
        /// Sets the EndTime to use during the search.
        /// </summary>
        /// <param name="endTime">EndTime to use during searching.</param>
        /// <param name="comparison">Type of comparison between db values and search time criteria.</param>
        public void SetEndTime(DateTime endTime, SearchComparison comparison)
        {
            // MaxValue is kept as it is because rebuilding it from its parts would drop its
            // sub-millisecond ticks, and the result would no longer equal the sentinel. Other
            // values lose those ticks and get an Unspecified Kind, so 10:15:30.1234567 becomes
            // 10:15:30.123.
            if (endTime == DateTime.MaxValue)
                EndTime = endTime;
            else
                EndTime = new DateTime(endTime.Year, endTime.Month, endTime.Day, endTime.Hour, endTime.Minute, endTime.Second, endTime.Millisecond);
            // Any comparison value is stored as given.
            EndTimeSearchComparison = comparison;
        }

        /// <summary>
        /// Sets the StartTime to use on search.
        /// </summary>
        /// <param name="startTime">StartTime to use during searching.</param>
        /// <param name="comparison">Type of comparison between db values and search time criteria.</param>
        public void SetStartTime(DateTime startTime, SearchComparison comparison)
        {
            // Ensuring we always get expected results when dealing with precision.
            StartTime = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond);
            // There is no sentinel case here because DateTime.MinValue has no sub-millisecond
            // ticks. Passing MinValue therefore rebuilds an equal value, and IsStartTimeSet stays
            // false.
            StartTimeSearchComparison = comparison;
        }

        /// <summary>
        /// Sets the StartTime and upper limit to use on search.
        /// </summary>
        /// <param name="startTime">StartTime to use during searching.</param>
        /// <param name="endTime">EndTime to use during searching.</param>
        public void SetStartTimeRange(DateTime startTime, DateTime endTime)
        {
            // The second call resolves to the private overload that takes a SearchComparison,
            // which sets only StartTimeUpperLimit and leaves EndTime as it was. Both bounds are
            // exclusive, so an item starting exactly at either instant falls outside the range.
            this.SetStartTime(startTime, SearchComparison.Greater);
            this.SetStartTimeRange(endTime, SearchComparison.Less);
        }

        /// <summary>
        /// Sets the upper StartTime to compare VideoSequences to.  Filters only on plan sequences.
        /// </summary>
        /// <param name="startTime">StartTime to use during searching.</param>
        /// <param name="upTo">Duration covered.</param>
        public void SetStartTimeRange(DateTime startTime, TimeSpan upTo)
        {
            // The upper limit is startTime plus upTo, added before truncation. For example,
            // 08:00:00.000 with 30 minutes gives 08:30:00.000. A sum that passes DateTime.MaxValue
            // throws ArgumentOutOfRangeException.
            this.SetStartTime(startTime, SearchComparison.Greater);
            this.SetStartTimeRange(startTime + upTo, SearchComparison.Less);
        }

        /// <summary>
        /// Sets the upper StartTime to compare VideoSequences to.  Filters only on plan sequences.
        /// </summary>
        /// <param name="startTime">StartTime to use during searching.</param>
        /// <param name="comparison">Type of comparison between db values and search time criteria.</param>
        private void SetStartTimeRange(DateTime startTime, SearchComparison comparison)
        {
            // Ensuring we always get expected results when dealing with precision.
            StartTimeUpperLimit = new DateTime(startTime.Year, startTime.Month, startTime.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond);
            // Both public SetStartTimeRange overloads set the upper limit and its comparison
            // through this method.
            StartTimeUpperLimitSearchComparison = comparison;
        }
    }
}
