/*
 * Builds the tree node for one entity type, listing as children the event types it reports. The
 * event list comes from one of three proxy calls, chosen by the arguments. It is then filtered to
 * visible, non-excluded standard events and grouped by type. A type with several entries becomes a
 * parent with one child per entry, while a type with one entry becomes a leaf. Custom events,
 * marked by a negative type, are never listed here; their presence only sets SupportCustomEvents.
 */
namespace Lantedor.Synergis.Windows.Data.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Sentinel.Resources;

    /// <summary>
    /// Creates the event on a entity type node.
    /// </summary>
    public sealed class EntityTypeTreeNode : ItemTreeNode
    {
        #region Fields

        /// <summary>
        /// Set while scanning the reported events and fixed after construction.
        /// </summary>
        private readonly bool m_bSupportCustomEvents;
        #endregion
        #region Public properties

        /// <summary>
        /// Gets whether or not this entity type supports custom events.
        /// </summary>
        public bool SupportCustomEvents => m_bSupportCustomEvents;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the EntityTypeTreeNode class.
        /// </summary>
        /// <param name="proxy">The proxy used to communicate with the server.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="roleType">Role type if this entity type is a role.</param>
        /// <param name="exclusions">The exclusion.</param>
        /// <param name="indirectedSource">Indicates if the type are indirected source.</param>
        public EntityTypeTreeNode(IDatastoreProxy proxy, EntityType entityType, Guid roleType, IList<EventTypeData> exclusions, bool indirectedSource)
        {
            EntityTypeDefinition typeDefinition = GlobalTypes.GetEntityDefinition(entityType);
            Text = TLanguage.GetString(typeDefinition.NameResourceID);
            Icon = ImageProvider.GetImageSource(entityType.GetSmallImage());
            List<EventTypeData> availableEventTypes;
            // Indirect sources take precedence; roleType is used only for configuration roles that
            // are not indirect.
            if (indirectedSource)
            {
                availableEventTypes = proxy.GetIndirectSourceEvents(entityType);
            }
            else if (entityType == EntityType.ConfigurationRole)
            {
                availableEventTypes = proxy.GetRoleReportedEvents(roleType);
            }
            else
            {
                availableEventTypes = proxy.GetEntityReportedEvents(entityType);
            }

            var filteredEventType = new List<EventTypeData>();
            foreach (var rawEventType in availableEventTypes)
            {
                // exclusions must not be null whenever a non-negative type is present, because
                // Contains is called on it.
                if (rawEventType.Type >= 0)
                {
                    if (EventBuilder.IsVisible(rawEventType) && !exclusions.Contains(rawEventType))
                    {
                        filteredEventType.Add(rawEventType);
                    }
                }
                else
                {
                    // A single negative type is enough to mark support.
                    m_bSupportCustomEvents = true;
                }
            }

            // GroupBy keeps the order in which each type first appears.
            var eventGroups = from e in filteredEventType group e by e.Type;
            foreach (var eventGroup in eventGroups)
            {
                // Example: (5,1), (5,2) and (7,0) give a parent for type 5 with children (5,1) and
                // (5,2), plus a leaf for (7,0).
                if (eventGroup.Count() > 1)
                {
                    // The parent is keyed by type alone, and its children hang under it rather
                    // than under this node; every node shares this node's icon.
                    EventTreeNode node = new EventTreeNode(new EventTypeData(eventGroup.First().Type), this);
                    node.Icon = Icon;
                    foreach (var childNode in eventGroup)
                    {
                        EventTreeNode child = new EventTreeNode(childNode, node);
                        child.Icon = Icon;
                        node.Add(child);
                    }

                    m_items.Add(node);

                }
                else
                {
                    // Single succeeds here because the group has exactly one entry.
                    EventTreeNode node = new EventTreeNode(eventGroup.Single(), this);
                    node.Icon = Icon;
                    m_items.Add(node);
                }
            }
        }
        #endregion
    }
}
