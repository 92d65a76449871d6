// Stand-in for the framework's blockable contract (the framework assembly is not here): something cut into pieces along
// time ranges.
namespace Lantedor
{
    public interface IBlockable<T>
    {
        bool IsSegmentable { get; }

        T SegmentInto(IDateTimeRange segmentedRange);
    }
}
