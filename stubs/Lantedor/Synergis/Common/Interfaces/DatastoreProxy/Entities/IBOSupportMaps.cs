// Stand-in for the directory client's entity contract (the framework assembly is not here): an entity that can have a map of its own and holds other entities.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOSupportMaps : IBOEntity
    {
        /// <summary>
        /// The map of the entity, or Guid.Empty.
        /// </summary>
        Guid Map { get; }

        IList<Guid> Children { get; }
    }
}
