// Stand-in for the client shell's page contract (the host framework is not here): the events of an event page, each a
// report row, telling of each change as a collection change, and once more as Modified.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;

namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IEventRowCollection : IList<DataRow>, INotifyCollectionChanged
    {
        event EventHandler Modified;
    }
}
