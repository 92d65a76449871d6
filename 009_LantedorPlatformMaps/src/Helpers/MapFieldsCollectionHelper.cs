/*
 * Answers two questions about an event's fields for map items: whether a given entity raised the
 * event, and whether the event's alarm has that entity as its source or among its attached
 * entities. Only the alarm check uses the workspace, which it needs to load the alarm entity
 * through its proxy.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Platform.Maps.Helpers
{
    /// <summary>
    /// Helper class
    /// </summary>
    internal sealed class MapFieldsCollectionHelper
    {
        /// <summary>
        /// Determines whether the event has a specific relationship with a specific entity.
        /// </summary>
        /// <param name="workspace">The workspace instance.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="eventFields">The fields collection.</param>
        /// <returns>true if the specified Entity is attached to the alarm; otherwise, false.</returns>
        public static bool IsAttachedToAlarm(IWorkspace workspace, Guid entityId, FieldsCollection eventFields)
        {
            // A match on the alarm source returns at once, without needing the workspace or the
            // alarm entity.
            if (eventFields.GetValueOrDefault<Guid>("AlarmSourceGuid") == entityId)
            {
                return true;
            }

            var alarmGuid = eventFields.GetValueOrDefault<Guid>("AlarmGuid");
            // The lookup is skipped, giving false, when either id is empty or no workspace is
            // given. An alarm id that does not load as an IBOAlarm also gives false.
            if (alarmGuid != Guid.Empty && entityId != Guid.Empty && workspace != null)
            {
                var alarm = workspace.Proxy.EntityManager.GetEntity<IBOAlarm>(alarmGuid);
                if (alarm != null)
                {
                    return alarm.AttachedEntities.Contains(entityId);
                }
            }

            return false;
        }
    
        /// <summary>
        /// Determines if the Entity is the source of the event.
        /// </summary>
        /// <param name="entityId">The entity id.</param>
        /// <param name="eventFields">The fields collection.</param>
        /// <returns>true if the message Entity Event Source equals the item ID.</returns>
        public static bool IsSourceOf(Guid entityId, FieldsCollection eventFields)
        {
            // Only SourceEntityGuid is compared here; the alarm fields are not consulted.
            return eventFields.GetValueOrDefault<Guid>("SourceEntityGuid").Equals(entityId);
        }
    }
}
