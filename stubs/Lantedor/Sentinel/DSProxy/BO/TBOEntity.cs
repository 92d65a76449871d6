// Stand-in for the directory client's entity object (the framework assembly is not here): what the client object of
// every entity adds to IBOEntity (the in-process directory's entities answer it, see DirectoryClient).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.BO
{
    public interface TBOEntity : IBOEntity
    {
        /// <summary>
        /// The entities the directory deletes with this one.
        /// </summary>
        List<Guid> DeleteDependencies { get; }

        /// <summary>
        /// The name under which a deletion shows the entity.
        /// </summary>
        string DeleteDisplayName { get; }

        /// <summary>
        /// Removes the action configured on an event of the entity, by its id; false when there is none.
        /// </summary>
        bool RemoveEvent2Action(int id);
    }
}
