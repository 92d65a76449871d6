/*
 * Builds and holds a checkable tree of event types for a list of entity types, read through an
 * IDatastoreProxy, and gets or sets which event leaves are selected. Each public Set… overload
 * funnels into the private SetEntityEventTypes. That method clears m_nodes, m_items and
 * m_dicItems, calls the virtual BuildNodes to create root nodes while it fills m_items and
 * m_dicItems, then copies the roots into Nodes sorted by Priority, and by Text when asked. The
 * selection getters and setters walk m_items down to leaf EventTreeNodes. RemoveSelectedItems and
 * SetSelectedItems marshal onto this object's Dispatcher thread. SelectAllItems and
 * UnselectAllItems run on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Windows.Data.Events
{
    public class EventEnumerator : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Nodes indexed by EventId
        /// </summary>
        protected readonly Dictionary<int, EventTreeNode> m_dicItems = new Dictionary<int, EventTreeNode>();

        /// <summary>
        /// All the Items that are selectable
        /// </summary>
        protected readonly List<EventTreeNode> m_items = new List<EventTreeNode>();

        /// <summary>
        /// Nodes.
        /// </summary>
        private readonly ObservableCollection<object> m_nodes = new ObservableCollection<object>();

        #endregion Fields

        #region Constructors

        public EventEnumerator()
        {
            // A read-only wrapper, so consumers see additions to m_nodes but cannot change the
            // collection.
            Nodes = new ReadOnlyObservableCollection<object>(m_nodes);
        }

        #endregion Constructors

        #region Properties

        public ReadOnlyObservableCollection<object> Nodes { get; }

        #endregion Properties

        #region Methods

        /// <summary>Gets the leaf Event nodes.</summary>
        /// <param name="rootNodes">The root nodes.</param>
        public static List<ItemTreeNode> GetLeafEventNodes(IEnumerable<ItemTreeNode> rootNodes)
        {
            List<ItemTreeNode> leafNodes = new List<ItemTreeNode>();

            // This is a depth-first walk. A node with children is descended through TreeNodeItems,
            // and only childless nodes are collected. Example: root A with leaf B and child C,
            // where C holds leaf D, yields [B, D].
            foreach (ItemTreeNode item in rootNodes)
            {
                if (item.Items.Count > 0)
                {
                    leafNodes.AddRange(GetLeafEventNodes(item.TreeNodeItems));
                }
                else
                {
                    leafNodes.Add(item);
                }
            }

            return leafNodes;
        }

        /// <summary>Gets the parent nodes.</summary>
        /// <param name="rootNodes">The root nodes.</param>
        public static List<ItemTreeNode> GetParentNodes(IEnumerable<ItemTreeNode> rootNodes)
        {
            List<ItemTreeNode> parentNodes = new List<ItemTreeNode>();

            foreach (ItemTreeNode item in rootNodes)
            {
                // A node is added after its own descendants, so deeper parents come first. For A
                // containing C containing leaf D, the result is [C, A].
                if (item.Items.Count > 0)
                {
                    parentNodes.AddRange(GetParentNodes(item.TreeNodeItems));
                    parentNodes.Add(item);
                }
            }

            return parentNodes;
        }

        public Collection<EventTypeData> GetSelectedEventTypes()
        {
            Collection<EventTypeData> result = new Collection<EventTypeData>();
            // Only leaves that are EventTreeNodes count. Group nodes are filtered out by OfType.
            IEnumerable<EventTreeNode> nodes = GetLeafEventNodes(m_items).OfType<EventTreeNode>();
            foreach (EventTreeNode node in nodes)
            {
                if (node.IsSelected)
                    result.Add(node.EventTypeData);
            }
            return result;
        }

        /// <summary>
        /// Returns the selected items
        /// </summary>
        /// <param name="singleSelectionText">If there is only 1 item selected, this value will contain the name of that item.</param>
        /// <returns>A list of the EventTypeData that are currently selected in the UI.</returns>
        public List<EventTypeData> GetSelectedItems(out string singleSelectionText)
        {
            var result = new List<EventTypeData>();
            IEnumerable<EventTreeNode> nodes = GetLeafEventNodes(m_items).OfType<EventTreeNode>();

            singleSelectionText = string.Empty;

            foreach (EventTreeNode node in nodes)
            {
                if (node.IsSelected)
                {
                    // Each selected leaf overwrites this value. It ends as the last selected
                    // node's text, which is the single item's name when exactly one is selected,
                    // and stays empty when none is selected.
                    singleSelectionText = node.Text;
                    result.Add(node.EventTypeData);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the selected items
        /// </summary>
        /// <returns>A list of the EventTypeData that are currently selected in the UI.</returns>
        public List<EventTypeData> GetSelectedItems()
        {
            // The text is discarded, so only the list matters here.
            string value;
            return GetSelectedItems(out value);
        }

        public void RemoveSelectedItems(List<EventTypeData> lst)
        {
            var action = new System.Action(() =>
            {
                IEnumerable<EventTreeNode> nodes = GetLeafEventNodes(m_items).OfType<EventTreeNode>();

                foreach (EventTreeNode node in nodes)
                {
                    // Matching uses EventTypeData equality through Contains. A null list leaves
                    // every node as it was.
                    if (lst != null && lst.Contains(node.EventTypeData))
                    {
                        node.IsSelected = false;
                    }
                }
            });
            // The node properties belong to the Dispatcher thread. The action runs inline on that
            // thread, and otherwise Invoke blocks the caller until the UI thread has run it.
            if (this.Dispatcher.CheckAccess())
            {
                action.Invoke();
            }
            else
            {
                this.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Select all items
        /// </summary>
        public void SelectAllItems()
        {
            // Setting IsSelected on a node also pushes the value to its children through
            // ItemTreeNode.OnIsSelectedChanged. This loop does not marshal onto the Dispatcher.
            foreach (EventTreeNode node in m_items)
            {
                node.IsSelected = true;
            }
        }

        public void SetEntityEventTypes(IDatastoreProxy proxy, IList<EntityType> entityTypes)
        {
            // Uses no role (Guid.Empty), no exclusions, sorting by Text, and event types with a
            // direct source.
            this.SetEntityEventTypes(proxy, Guid.Empty, entityTypes, null, true, false);
        }

        public void SetIndirectSourceEventType(IDatastoreProxy proxy, IList<EntityType> entityTypes)
        {
            // Same as SetEntityEventTypes, except that the indirect-source flag is passed on to
            // each EntityTypeTreeNode.
            this.SetEntityEventTypes(proxy, Guid.Empty, entityTypes, null, true, true);
        }

        public void SetEntityEventTypes(IDatastoreProxy proxy, IList<EntityType> entityTypes, IList<EventTypeData> exclusions, bool sort)
        {
            this.SetEntityEventTypes(proxy, Guid.Empty, entityTypes, exclusions, sort, false);
        }

        public void SetRoleTypeFilter(IDatastoreProxy proxy, Guid role, IList<EventTypeData> exclusions)
        {
            // Limits the tree to the Role entity type, with the given role guid passed on to its
            // node.
            var types = new List<EntityType> { EntityType.Role };
            this.SetEntityEventTypes(proxy, role, types, exclusions, true, false);
        }

        public void SetSelectedItems(List<int> selectedIds)
        {
            var selectedItems = new Collection<EventTypeData>();
            // Each id is wrapped in a new EventTypeData, so matching in the overload below relies
            // on EventTypeData equality. A null list throws here.
            foreach (var id in selectedIds)
            {
                selectedItems.Add(new EventTypeData(id));
            }
            SetSelectedItems(selectedItems);
        }

        public void SetSelectedItems(Collection<EventTypeData> selectedItems)
        {
            var action = new System.Action(() =>
            {
                IEnumerable<EventTreeNode> nodes = GetLeafEventNodes(m_items).OfType<EventTreeNode>();

                foreach (EventTreeNode node in nodes)
                {
                    // Every leaf is assigned, so leaves missing from the collection are
                    // deselected. A null collection clears all selections.
                    node.IsSelected = selectedItems != null && selectedItems.Contains(node.EventTypeData);
                }
            });
            if (this.Dispatcher.CheckAccess())
            {
                action.Invoke();
            }
            else
            {
                this.Dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Unselect all items
        /// </summary>
        public void UnselectAllItems()
        {
            foreach (EventTreeNode node in m_items)
            {
                node.IsSelected = false;
            }
        }

        /// <summary>
        /// Rebuilds the selectableEvent list 
        /// </summary>
        protected virtual List<ItemTreeNode> BuildNodes(IDatastoreProxy proxy, Guid role, IList<EntityType> entityTypes, IList<EventTypeData> exclusions, bool indirectedSource)
        {
            // A null exclusions list is treated as empty, which lets the loops below run without
            // null checks.
            if (exclusions == null)
            {
                exclusions = new List<EventTypeData>();
            }

            var rootNodes = new List<ItemTreeNode>();

            // An empty entityTypes list means every EntityType value. Only in this case are the
            // two standalone panel event nodes added at root level.
            if (entityTypes.Count == 0)
            {
                entityTypes = (EntityType[])Enum.GetValues(typeof(EntityType));

                bool hasCarrier = false;
                bool hasPanel = false;
                foreach (var ex in exclusions)
                {
                    // The early break stops the scan once both event types have been found in the
                    // exclusions.
                    if (ex.EventType == EventType.PanelDataUnavailable)
                        hasCarrier = true;
                    if (ex.EventType == EventType.PanelReset)
                        hasPanel = true;

                    if (hasCarrier && hasPanel)
                        break;
                }

                if (!hasCarrier)
                {
                    // Priorities 1 and 2 put the carrier and panel nodes first among the roots.
                    // The view sorts by Priority first, and other nodes keep the default
                    // int.MaxValue.
                    var carrierNode = new EventTreeNode(new EventTypeData(EventType.PanelDataUnavailable), null);
                    carrierNode.Icon = ImageProvider.GetImageSource(Images.SmallImage.Carrier);
                    carrierNode.Priority = 1;
                    rootNodes.Add(carrierNode);
                    m_items.Add(carrierNode);
                    // m_dicItems was cleared just before BuildNodes ran, so this key and the panel
                    // key are the first ones added.
                    m_dicItems.Add((int)EventType.PanelDataUnavailable, carrierNode);
                }
                if (!hasPanel)
                {
                    // The exclusions variable is then replaced by a new list that includes this
                    // node's data. The caller's list stays unchanged, and the entity-type nodes
                    // built below receive the extended list.
                    var panelNode = new EventTreeNode(new EventTypeData(EventType.PanelReset), null);
                    panelNode.Icon = ImageProvider.GetImageSource(Images.SmallImage.Panel);
                    panelNode.Priority = 2;
                    rootNodes.Add(panelNode);
                    m_items.Add(panelNode);
                    m_dicItems.Add((int)EventType.PanelReset, panelNode);
                    // this event doesn't need a source : add it to the exclusion list
                    exclusions = new List<EventTypeData>(exclusions) { panelNode.EventTypeData };
                }
            }

            var types = new List<EntityType>();
            var entityNodes = new List<EntityTypeTreeNode>();

            foreach (EntityType entityType in entityTypes)
            {
                // Cardholder skips the definition checks and gets no node of its own. It only adds
                // its type to the custom-event query.
                if (entityType == EntityType.Cardholder)
                {
                    // we add this entityType because it can send custom events also
                    types.Add(entityType);
                    continue;
                }

                EntityTypeDefinition definition = GlobalTypes.GetEntityDefinition(entityType);

                // Skips types that are not displayed or whose IsQueryable is anything other than
                // true.
                if (!definition.IsDisplayed || definition.IsQueryable != true)
                    continue;

                // The node builds its own event children from the proxy, role, exclusions and
                // source flag. The loop below casts each child to EventTreeNode, so any other
                // child type would throw.
                var typeNode = new EntityTypeTreeNode(proxy, entityType, role, exclusions, indirectedSource);
                entityNodes.Add(typeNode);
                if (typeNode.SupportCustomEvents)
                {
                    types.Add(entityType);
                }

                // Every event node goes into m_items. m_dicItems keeps only the first node for
                // each event type id, because one event type can appear under several entity
                // types.
                foreach (EventTreeNode node in typeNode.Items)
                {
                    m_items.Add(node);
                    if (!m_dicItems.ContainsKey(node.EventTypeData.Type))
                    {
                        m_dicItems.Add(node.EventTypeData.Type, node);
                    }
                }

                // An entity-type node with no events stays in entityNodes, but it is not shown as
                // a root.
                if (typeNode.Items.Count > 0)
                    rootNodes.Add(typeNode);
            }

            // The count includes nodes that were not shown. Exactly one entity type node gets
            // expanded even when it has no events.
            if (entityNodes.Count == 1)
            {
                entityNodes[0].IsExpanded = true;
            }

            if (types.Count > 0)
            {
                // One custom-events group is built for all collected types together.
                var customEvents = new CustomEventsTreeNode(proxy, types);
                foreach (EventTreeNode node in customEvents.Items)
                {
                    m_items.Add(node);
                    if (!m_dicItems.ContainsKey(node.EventTypeData.Type))
                    {
                        m_dicItems.Add(node.EventTypeData.Type, node);
                    }
                }
                if (customEvents.Items.Count > 0)
                    rootNodes.Add(customEvents);
            }
            return rootNodes;
        }

        private void SetEntityEventTypes(IDatastoreProxy proxy, Guid role, IList<EntityType> entityTypes, IList<EventTypeData> exclusions, bool sort, bool indirectedSource)
        {
            // All three collections are cleared before the rebuild, so old nodes never mix with
            // new ones.
            m_nodes.Clear();
            m_items.Clear();
            m_dicItems.Clear();

            List<ItemTreeNode> rootNodes = BuildNodes(proxy, role, entityTypes, exclusions, indirectedSource);
            var view = new ListCollectionView(rootNodes);
            // Priority always sorts first. Text breaks ties only when sort is true, and otherwise
            // nodes of equal priority keep their build order.
            view.SortDescriptions.Add(new SortDescription(ItemTreeNode.PriorityProperty.Name, ListSortDirection.Ascending));
            if (sort)
            {
                view.SortDescriptions.Add(new SortDescription(ItemTreeNode.TextProperty.Name, ListSortDirection.Ascending));
            }

            // Enumerating the view yields the roots in sorted order. They are copied into m_nodes
            // so that Nodes stays a plain collection.
            foreach (ItemTreeNode node in view)
            {
                m_nodes.Add(node);
            }
        }

        #endregion Methods
    }
}
