// Stand-in for the directory client's event data (the framework assembly is not here): an entity query started by
// IEntityManager.BeginEntityQuery(query) ended.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EntityQueryCompletedEventArgs : System.EventArgs
    {
        public EntityQueryCompletedEventArgs(int uniqueId, IList<Guid> result)
        {
            UniqueId = uniqueId;
            Result = result as List<Guid> ?? new List<Guid>(result ?? new Guid[0]);
        }

        /// <summary>
        /// The id that BeginEntityQuery returned for the query.
        /// </summary>
        public int UniqueId { get; }

        public List<Guid> Result { get; }
    }
}
