// Stand-in for the SDK's queries (the framework assembly is not here): what every report query carries: how many
// results at most and the time they fall in.
using System;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

namespace Lantedor.Sentinel.Common.DataSet
{
    public abstract class QueryBase : IQuery
    {
        public int MaxResultsCount { get; set; } = int.MaxValue;

        public DataRange<DateTime> TimeRange { get; set; }

        /// <summary>
        /// How the results are ordered.
        /// </summary>
        public Lantedor.Sentinel.Common.DataSet.EntityQuery.SortingOption SortOrder { get; set; }

        /// <summary>
        /// Whether a time is in the query's time range (always, when it has none).
        /// </summary>
        public static bool IsInRange(DataRange<DateTime> range, DateTime value)
        {
            if (range == null)
            {
                return true;
            }
            switch (range.LowerBoundOperator)
            {
                case Lantedor.FieldRangeType.GreaterOrEqual:
                    if (value < range.LowerBound) return false;
                    break;
                case Lantedor.FieldRangeType.LessThan:
                    if (value <= range.LowerBound) return false;
                    break;
                case Lantedor.FieldRangeType.Equal:
                    if (value != range.LowerBound) return false;
                    break;
            }
            switch (range.UpperBoundOperator)
            {
                case Lantedor.FieldRangeType.GreaterOrEqual:
                case Lantedor.FieldRangeType.LessOrEqual:
                    return value <= range.UpperBound;
                case Lantedor.FieldRangeType.LessThan:
                    return value < range.UpperBound;
                case Lantedor.FieldRangeType.Equal:
                    return value == range.UpperBound;
                default:
                    return true;
            }
        }
    }
}
