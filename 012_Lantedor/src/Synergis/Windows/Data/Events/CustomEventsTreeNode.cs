/*
 * Builds a tree node that lists, as child event nodes, the custom events defined in the server's
 * system configuration, optionally only those whose supported entity type appears in a given list.
 */
namespace Lantedor.Synergis.Windows.Data.Events
{
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Creates a node for each custom event of a certain entity type.
    /// </summary>
    public sealed class CustomEventsTreeNode : ItemTreeNode
    {
        #region Constructors

        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the CustomEventsTreeNode class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="entityTypes">List of entity types supported by the custom events</param>
        //--------------------------------------------------------------------------------------------
        public CustomEventsTreeNode(IDatastoreProxy proxy, IList<Lantedor.Synergis.Common.Enumerations.EntityType> entityTypes)
        {
            Text = TLanguage.GetString(1558);
            Icon = ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.CustomEvent);
            Priority = 3;

            var systemConfiguration = proxy.EntityManager.SystemConfiguration;
            // Without a system configuration the node is created with no children.
            if (systemConfiguration != null)
            {
                foreach (var customEvent in systemConfiguration.CustomEvents)
                {
                    // A null list means no filter, so every custom event is listed; the
                    // single-argument constructor relies on this.
                    if (entityTypes == null || entityTypes.Contains(customEvent.SupportedEntityType))
                    {
                        // Each child gets this node as its parent and the same custom-event icon
                        // as the group.
                        var item = new EventTreeNode(customEvent, this) { Icon = ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.CustomEvent) };
                        m_items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Lists every custom event, whatever its entity type.
        /// </summary>
        public CustomEventsTreeNode(IDatastoreProxy proxy) : this(proxy, null) { }

        #endregion
    }
}
