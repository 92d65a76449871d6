// Stand-in for the SDK's configuration page contract (the framework assembly is not here): the entities removed when
// the deletion of configuration entities has finished.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    public class DeleteCompletedEventArgs : EventArgs
    {
        public DeleteCompletedEventArgs(IList<Guid> deletedEntities)
        {
            DeletedEntities = deletedEntities;
        }

        /// <summary>
        /// The entities that were removed.
        /// </summary>
        public IList<Guid> DeletedEntities { get; private set; }
    }
}
