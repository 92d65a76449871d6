// Stand-in for the framework's value range (the framework assembly is not here): a lower and an upper bound, each with
// the operator that compares values to it.
namespace Lantedor
{
    public class DataRange<T>
    {
        public DataRange(T lowerBound)
            : this(lowerBound, FieldRangeType.GreaterOrEqual, default(T), FieldRangeType.None)
        {
        }

        public DataRange(T lowerBound, FieldRangeType lowerBoundOperator, T upperBound, FieldRangeType upperBoundOperator)
        {
            LowerBound = lowerBound;
            LowerBoundOperator = lowerBoundOperator;
            UpperBound = upperBound;
            UpperBoundOperator = upperBoundOperator;
        }

        public T LowerBound { get; set; }

        public FieldRangeType LowerBoundOperator { get; set; }

        public T UpperBound { get; set; }

        public FieldRangeType UpperBoundOperator { get; set; }
    }
}
