// Stand-in for the directory client's system configuration object (the framework assembly is not here): the event types
// the system knows and its custom events. The in-process directory answers the entity interfaces with its client
// objects, so this is the base contract of IBOSystemConfiguration rather than a class of its own.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.DSProxy.BO
{
    public interface TBOSystemConfig : IBOEntity
    {
        /// <summary>
        /// The event types the system raises.
        /// </summary>
        List<EventTypeData> Events { get; }

        IList<ICustomEvent> CustomEvents { get; }
    }
}
