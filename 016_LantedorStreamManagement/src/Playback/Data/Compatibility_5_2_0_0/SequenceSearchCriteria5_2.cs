/*
 * Older sequence search criteria, written to XML under SequenceSearchCriteria; it has only the
 * shared time-range and query fields, with no type list.
 */
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data.Compatibility_5_2_0_0
{
	/// <summary>
	/// Description of SequenceSearchCriteria.
	/// </summary>
    [XmlRoot("SequenceSearchCriteria")]
    public class SequenceSearchCriteria5_2 : DateTimeSearchCriteria5_2
	{
        #region Constructors

        /// <summary>
        /// Parameterless constructor that XmlSerializer needs when Deserialize reads this class.
        /// </summary>
        public SequenceSearchCriteria5_2()
        { }

        /// <summary>
        /// Copies every field of the current sequence criteria into the older shape, mapping
        /// SourceCollection to Source.
        /// </summary>
        public SequenceSearchCriteria5_2(SequenceSearchCriteria sequenceSearchCriteria)
        {
            Source = sequenceSearchCriteria.SourceCollection;
            DateTimeAscending = sequenceSearchCriteria.DateTimeAscending;
            MaximumResultsCount = sequenceSearchCriteria.MaximumResultsCount;
            DateTimePrecision = sequenceSearchCriteria.DateTimePrecision;
            // Sets the same precision again through its millisecond form; the result matches the
            // line above.
            DateTimePrecisionInMilliseconds = sequenceSearchCriteria.DateTimePrecisionInMilliseconds;
            EndTime = sequenceSearchCriteria.EndTime;
            EndTimeSearchComparison = sequenceSearchCriteria.EndTimeSearchComparison;
            StartTime = sequenceSearchCriteria.StartTime;
            StartTimeSearchComparison = sequenceSearchCriteria.StartTimeSearchComparison;
            StartTimeUpperLimit = sequenceSearchCriteria.StartTimeUpperLimit;
            StartTimeUpperLimitSearchComparison = sequenceSearchCriteria.StartTimeUpperLimitSearchComparison;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the current criteria from the stored fields; Compatibility elements are not
        /// carried over.
        /// </summary>
        public override QueryCriteria Upgrade()
        {
            // Source passes through the constructor as the source collection, and the remaining
            // fields are set afterwards.
            return new SequenceSearchCriteria(Source)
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
                       StartTimeUpperLimitSearchComparison = StartTimeUpperLimitSearchComparison
                   };
        }
        #endregion
	}
}
