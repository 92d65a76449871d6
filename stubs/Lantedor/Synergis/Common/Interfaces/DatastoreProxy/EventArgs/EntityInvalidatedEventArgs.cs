// Stand-in for the directory client's event data (the framework assembly is not here): properties of entities changed.
using System.Collections.Generic;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EntityInvalidatedEventArgs : System.EventArgs
    {
        public EntityInvalidatedEventArgs(IList<EventUpdateData> updates)
        {
            Updates = updates;
        }

        public IList<EventUpdateData> Updates { get; }

        /// <summary>
        /// Whether the change was made by this client itself (and is only echoed back), not by the directory or another client.
        /// </summary>
        public bool IsLocalUpdate { get; set; }
    }
}
