// Stand-in for the directory client's event data (the framework assembly is not here): entities were removed from the directory.
using System.Collections.Generic;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs
{
    public class EntityRemovedEventArgs : System.EventArgs
    {
        public EntityRemovedEventArgs(IList<EventInsertData> updates)
        {
            Updates = updates;
        }

        public IList<EventInsertData> Updates { get; }
    }
}
