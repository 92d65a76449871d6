// Stand-in for the framework's range operator (the framework assembly is not here): how a bound of a range compares,
// members as the code names them (several names stand for the same comparison).
namespace Lantedor
{
    public enum FieldRangeType
    {
        None = 0,
        Open = None,
        GreaterOrEqual = 1,
        Inclusive = GreaterOrEqual,
        InclusiveLowerBound = GreaterOrEqual,
        MoreThanOrEqual = GreaterOrEqual,
        GreaterOrEqualThan = GreaterOrEqual,
        LessOrEqual = 2,
        InclusiveUpperBound = LessOrEqual,
        LessThan = 3,
        Exclusive = LessThan,
        ExclusiveUpperBound = LessThan,
        StrictlyLessThan = LessThan,
        Equal = 4,
        Custom = 5
    }
}
