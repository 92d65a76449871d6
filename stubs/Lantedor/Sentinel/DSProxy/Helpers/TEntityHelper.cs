// Stand-in for the framework (the framework assembly is not here): helpers of the directory client on entities: the events an entity type raises (the event types whose name starts with the entity type's), giving a unit's new name to its devices.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class TEntityHelper
    {
        /// <summary>
        /// Adds to the list the event types that entities of the type raise.
        /// </summary>
        public static void GetEntityTypeEvents(EntityType entityType, ref List<EventTypeData> eventTypes)
        {
            string prefix = entityType.ToString();
            foreach (EventType eventType in Enum.GetValues(typeof(EventType)))
            {
                if (eventType.ToString().StartsWith(prefix, StringComparison.Ordinal))
                {
                    var data = new EventTypeData(eventType);
                    if (!eventTypes.Contains(data))
                    {
                        eventTypes.Add(data);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the new name of a unit to the devices under it, which are named "unit - device": the part before the
        /// separator becomes the new name (a device without it gets the new name in front).
        /// </summary>
        public static void RenameDependantDevices(IBOEntity unit, IDatastoreProxy proxy, string newName)
        {
            const string separator = " - ";
            foreach (Guid childGuid in unit.Children)
            {
                IBOEntity child = proxy.EntityManager.GetEntity<IBOEntity>(childGuid);
                if (child == null || child.Type != EntityType.Device)
                {
                    continue;
                }
                string name = child.Name ?? string.Empty;
                int index = name.IndexOf(separator, StringComparison.Ordinal);
                child.Name = newName + separator + (index >= 0 ? name.Substring(index + separator.Length) : name);
            }
        }
    }
}
