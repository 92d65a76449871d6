// Stand-in for the directory client's event data (the framework assembly is not here): entities were added to the directory.
using System.Collections.Generic;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EntityAddedEventArgs : System.EventArgs
    {
        public EntityAddedEventArgs(IList<EventInsertData> updates, bool isLocalUpdate)
        {
            Updates = updates;
            IsLocalUpdate = isLocalUpdate;
        }

        public IList<EventInsertData> Updates { get; }

        /// <summary>
        /// True when this client made the change.
        /// </summary>
        public bool IsLocalUpdate { get; }
    }
}
