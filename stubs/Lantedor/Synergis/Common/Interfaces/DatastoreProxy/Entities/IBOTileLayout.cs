// Stand-in for the directory client's entity contract (the framework assembly is not here): a saved tile layout and
// the entities it shows.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOTileLayout : IBOEntity
    {
        IList<Guid> Entities { get; }
    }
}
