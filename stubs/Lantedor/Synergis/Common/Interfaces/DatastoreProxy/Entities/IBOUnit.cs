// Stand-in for the directory client's entity contract (the framework assembly is not here): a unit (or fence) and the devices it holds.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOUnit : IBOEntity
    {
        IList<Guid> Devices { get; }
    }
}
