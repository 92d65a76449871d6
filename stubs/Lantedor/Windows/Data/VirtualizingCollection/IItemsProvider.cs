// Stand-in for the WPF data toolkit (the framework assembly is not here): gives a virtualizing collection its number of
// items and the items of a range.
using System.Collections.Generic;

namespace Lantedor.Windows.Data.VirtualizingCollection
{
    public interface IItemsProvider<T>
    {
        int FetchCount();

        IList<T> FetchRange(int startIndex, int count);
    }
}
