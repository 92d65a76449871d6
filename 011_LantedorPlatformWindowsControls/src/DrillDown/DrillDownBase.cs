/*
 * Builds the category tree shown under a configured entity and keeps it in step with the
 * datastore. Initialize wires the proxy and its entity events. Reading Nodes registers the
 * categories, and expanding one queues its populate callback on the thread pool; that callback
 * gathers guids or actions and hands them to InsertInTree. InsertInTree and CompleteInsertInTree
 * fetch the missing entity data, then build, style, sort and attach nodes on the UI dispatcher,
 * recording each node in the monitored table. Change and removal events refresh or drop those
 * nodes, and Insert, Remove and Edit change relations behind permission checks before repopulating
 * the category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.DrillDown;
using Lantedor.Platform.Windows.Controls.Search;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.EntityRelations;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.CustomWindow;
using Lantedor.Diagnostics.Logging;

using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using EventArgs = System.EventArgs;
using EntityAddedEventArgs = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs;
using EntityRemovedEventArgs = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs;
using EntityInvalidatedEventArgs = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs;
using Lantedor.Collections.Sorting;
using System.Threading;
using System.Threading.Tasks;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// This class is a base class of all drill down node. It provide basic plumbing of the drill down mechanism. When you
    /// click on the expand a category, the <see cref="PopulateCategory"/> method is called which does all the process of browsing all 
    /// existing entity of the category and adding it to the tree. Similarly you would want to implement your own <see cref="Insert"/> and <see cref="Remove"/>
    /// to manage Insert and Remove of the inner entity.
    /// </summary>
    public class DrillDownBase : DependencyObject, IDrillDown, IDrillDownCommon, IDisposable, INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        ///  The maximum number of entities you want to display, anything above this will be ignored
        /// </summary>
        protected const int MaximumNumberOfDisplayedEntities = 500;

        /// <summary>
        /// Icon dependency property key
        /// </summary>
        public static readonly DependencyPropertyKey IconPropertyKey = DependencyProperty.RegisterReadOnly(
            "Icon",
            typeof(ImageSource),
            typeof(DrillDownBase),
            new PropertyMetadata(null));

        /// <summary>
        /// Text dependency property key
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof(string),
            typeof(DrillDownBase),
            new UIPropertyMetadata(string.Empty));

        #endregion Constants

        #region Members

        /// <summary>
        /// The registered categories
        /// </summary>
        protected readonly Dictionary<Guid, CategoryDrillDownTreeNode> m_categories = new Dictionary<Guid, CategoryDrillDownTreeNode>();
        /// <summary>
        /// Entities put into edit mode by BeginEdit, each at most once. EndEdit ends every one and
        /// empties the list, so an entity stays in edit from the first Insert or Remove until
        /// EndEdit runs.
        /// </summary>
        private readonly List<IBOEntity> m_editedEntities = new List<IBOEntity>(); //Unique List of edited entities
        /// <summary>
        /// Maps an entity guid to the List of EntityDrillDownTreeNode instances that display it.
        /// SetEntityInTree adds to it, OnEntityInvalidated reads it to refresh text, icon and
        /// state, and OnEntityRemoved drops the entry. An entity shown in two categories has two
        /// nodes in the same list.
        /// </summary>
        private readonly Hashtable m_htMonitoredEntities = new Hashtable();
        /// <summary>
        /// Orders the freshly built entity nodes of a category before SetEntityInTree attaches
        /// them.
        /// </summary>
        private readonly QuickSorter m_oQuickSorter = new QuickSorter();
        /// <summary>
        /// Taken around m_categories, the m_htMonitoredEntities lookups and the m_fDisposed checks.
        /// These are touched from thread-pool populate callbacks, proxy event handlers and the UI
        /// dispatcher.
        /// </summary>
        private readonly object m_oSyncLock = new object();
        /// <summary>
        /// The dispatcher
        /// </summary>
        protected Dispatcher m_dispatcher;
        /// <summary>
        /// Action node guid
        /// </summary>
        protected Guid m_guidActionsCategory = Guid.Empty;
        /// <summary>
        /// Partition node guid
        /// </summary>
        protected Guid m_guidPartitionCategory = Guid.Empty;
        /// <summary>
        /// Role node guid
        /// </summary>
        protected Guid m_guidRoleCategory = Guid.Empty;
        /// <summary>
        /// The additionnal string to display after the nodes text
        /// </summary>
        protected Dictionary<Guid, string> m_nodesAditionnalText = new Dictionary<Guid, string>();
        /// <summary>
        /// Set by Dispose once cleanup has run, which keeps a second Dispose call from repeating
        /// it. Handlers and category registration test it under m_oSyncLock and stop once it is
        /// true.
        /// </summary>
        private bool m_fDisposed;
        /// <summary>
        /// Watch if we are already subscribed to the datastore proxy, no need to double subscribe
        /// </summary>
        private bool m_fSubscribedToProxy;
        /// <summary>
        /// Root tree node, built lazily from CurrentEntity and cleared by Reset.
        /// </summary>
        private DrillDownTreeNode m_node;
        /// <summary>
        /// Category nodes, built lazily by GetCategoryNodes and cleared by Reset so that the next
        /// read rebuilds them for a new CurrentEntity.
        /// </summary>
        private ObservableCollection<IDrillDownTreeNode> m_nodes;
        #endregion Members

        #region Implementation of IDrillDown

        /// <summary>
        /// Gets a value indicating whether allow multiple selection.
        /// </summary>
        /// <returns>
        /// True if allow multiple selection, otherwise False
        /// </returns>
        public bool AllowMultipleSelection { get; protected set; }

        /// <summary>
        /// Gets multiple partitions.
        /// </summary>
        /// <returns>
        /// True if has multiple partition, otherwise False
        /// </returns>
        public bool HasMultiplePartitions { get; private set; }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageSource Icon
        {
            // Read-only dependency property, so writes must go through IconPropertyKey rather than
            // the public property.
            get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
            private set { SetValue(IconPropertyKey, value); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is the root of the tree.
        /// </summary>
        /// <returns>
        /// true if this instance is root, otherwise false.
        /// </returns>
        public bool IsRoot
        {
            // Fixed at true: every instance acts as the root of its tree.
            get { return true; }
        }

        /// <summary>
        /// Gets the nodes.
        /// </summary>
        public ObservableCollection<IDrillDownTreeNode> Nodes
        {
            get
            {
                // The first read builds the categories through GetCategoryNodes, which needs
                // CurrentEntity and an initialized Proxy. Later reads return the cached collection
                // until Reset clears it.
                if (m_nodes == null)
                {
                    m_nodes = GetCategoryNodes();
                    OnPropertyChanged(new PropertyChangedEventArgs("Nodes"));
                }
                return m_nodes;
            }
        }

        /// <summary>
        /// Gets the root.
        /// </summary>
        public IDrillDownTreeNode Root
        {
            get
            {
                // Built on first read from the current entity's name and small image and expanded
                // at once, so its categories are visible. Initialize and CurrentEntity must be set
                // before this is read.
                if (m_node == null)
                {
                    m_node = new DrillDownTreeNode(
                            CurrentEntity.Name,
                            EntityImage.GetSmallImage(Proxy, CurrentEntity.EntityGuid, false)) { IsExpanded = true };
                    OnPropertyChanged(new PropertyChangedEventArgs("Root"));
                }
                return m_node;
            }
        }
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public String Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Gets the standard definition workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion Implementation of IDrillDown

        #region IDrillDownCommon Members

        /// <summary>
        /// Gets or sets the current entity of the context
        /// </summary>
        public IBOEntity CurrentEntity { get; set; }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        #endregion IDrillDownCommon Members

        #region Events

        /// <summary>
        /// occurs when the drilldown has finished populating the initial nodes.
        /// </summary>
        public event EventHandler<EventArgs> PopulationCompleted;

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        #endregion Events

        #region IDisposable Implementation

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) runs only once. Finalization is then suppressed because the cleanup
            // has already happened.
            if (!m_fDisposed)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
                m_fDisposed = true;
            }
        }

        /// <summary>
        /// Called from Dispose--the initial cleanup hook for this
        /// object, such as the proxy, which will be cleaned up prior to Collect() being called.
        /// This gives us a chance to perform as much clean up in an orderly fashion first.
        /// </summary>
        /// <param name="fDisposing">if set to <c>true</c> the object is disposed.</param>
        protected virtual void Dispose(bool fDisposing)
        {
            // Only the explicit path touches managed state. The finalizer calls with false, and
            // the base class does nothing in that case.
            if (fDisposing)
            {
                // Unsubscribing first stops the proxy from delivering entity events into a
                // half-cleared object. If the instance never subscribed, the call changes nothing
                // and does not read Proxy.
                SubscribeToProxy(false);

                // Clearing under the lock means a concurrent handler either finishes its lookup
                // first or finds the tables empty.
                lock (m_oSyncLock)
                {
                    // Clear all managers.
                    if (m_categories != null)
                    {
                        m_categories.Clear();
                    }
                    if (m_htMonitoredEntities != null)
                    {
                        m_htMonitoredEntities.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the dispose method will good parameter.
        /// </summary>
        ~DrillDownBase()
        {
            // The base Dispose(false) does nothing, so the finalizer releases nothing unless a
            // subclass overrides Dispose.
            Dispose(false);
        }

        #endregion IDisposable Implementation

        #region Event handlers.

        /// <summary>
        /// Occurs when an entity was added. You can then update your tree node to reflect the changes
        /// </summary>
        protected virtual void OnEntityAdded(object sender, EntityAddedEventArgs e)
        {
            //Not defined here.
        }

        /// <summary>
        /// Occurs when an entity was updated. You can then update your tree node to reflect the changes
        /// </summary>
        protected virtual void OnEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Keeps only the updates for the current entity or for an entity shown in some node.
            // The query is deferred, so each of the two loops below reruns the filter against the
            // monitored table as it stands at that moment.
            IEnumerable<EventUpdateData> cmds = from u in e.Updates
                                                where (u.EntityGuid == this.CurrentEntity.EntityGuid || this.m_htMonitoredEntities.ContainsKey(u.EntityGuid))
                                                select u;

            //qeury the missing data, if not query, then boom somewhere in the SDK
            EntityGuidQuery query = new EntityGuidQuery();
            // First pass: collect every update that changes something the tree shows and request
            // Guid and Owners for those entities. That covers name, guid, owners of cardholders,
            // credentials and door access point groups, cardholder access status, and running
            // state of types that support it. For example, an Owners change on a Cardholder
            // qualifies. An Owners change on any other type qualifies only if it also carries a
            // Name, a Guid or a supported Running flag.
            foreach (EventUpdateData evt in cmds)
            {
                if (evt.ValidFlag.HasFlag(ValidFlags.Name)
                    || evt.ValidFlag.HasFlag(ValidFlags.Guid)
                    || (evt.ValidFlag.HasFlag(ValidFlags.Owners) && (evt.EntityType == EntityType.Cardholder ||
                                                                            evt.EntityType == EntityType.Credential ||
                                                                            evt.EntityType == EntityType.DoorAccessPointGroup)
                        || (evt.ValidFlag.HasFlag(ValidFlags.AccessStatus) && evt.EntityType == EntityType.Cardholder)
                        || (evt.ValidFlag.HasFlag(ValidFlags.Running) && evt.EntityType.DoesSupportRunning())))
                {
                    query.AddQuery(evt.EntityGuid, evt.EntityType, ValidFlags.Guid | ValidFlags.Owners);
                }
            }
            // The query runs synchronously, and only when there is something to fetch, so the
            // second pass reads refreshed entities from the entity manager.
            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.EntityQuery(query);
            }

            //apply changes
            foreach (EventUpdateData evt in cmds)
            {
                // Second pass: applies the same test, then updates the root node and every
                // monitored node of the entity.
                if (evt.ValidFlag.HasFlag(ValidFlags.Name)
                    || evt.ValidFlag.HasFlag(ValidFlags.Guid)
                    || (evt.ValidFlag.HasFlag(ValidFlags.Owners) && (evt.EntityType == EntityType.Cardholder ||
                                                                            evt.EntityType == EntityType.Credential ||
                                                                            evt.EntityType == EntityType.DoorAccessPointGroup)
                        || (evt.ValidFlag.HasFlag(ValidFlags.AccessStatus) && evt.EntityType == EntityType.Cardholder)
                        || (evt.ValidFlag.HasFlag(ValidFlags.Running) && evt.EntityType.DoesSupportRunning())))
                {
                    List<EntityDrillDownTreeNode> entityNodes;
                    // The monitored list is fetched under the lock. A disposed instance abandons
                    // all remaining updates.
                    lock (m_oSyncLock)
                    {
                        if (m_fDisposed)
                        {
                            return;
                        }
                        entityNodes = m_htMonitoredEntities[evt.EntityGuid] as List<EntityDrillDownTreeNode>;
                    }
                    if (CurrentEntity != null)
                    {
                        // Reading Root builds the root node if it is still null. Its text is
                        // reread from CurrentEntity.Name whenever a qualifying update carries the
                        // Name flag.
                        DrillDownTreeNode drillDownTreeNode = Root as DrillDownTreeNode;
                        if (drillDownTreeNode != null)
                        {
                            if (evt.ValidFlag.HasFlag(ValidFlags.Name))
                            {
                                drillDownTreeNode.Text = CurrentEntity.Name;
                            }

                            if (evt.ValidFlag.HasFlag(ValidFlags.Running) && evt.EntityType.DoesSupportRunning())
                            {
                                drillDownTreeNode.SetEntityNodeState(CurrentEntity.Type, CurrentEntity.Running);
                            }

                            // The door access point group icon is recomputed only when the Owners
                            // update concerns the current entity itself.
                            if (evt.ValidFlag.HasFlag(ValidFlags.Owners) && evt.EntityType == EntityType.DoorAccessPointGroup && CurrentEntity.EntityGuid == evt.EntityGuid)
                            {
                                //re-evaluate the icon
                                drillDownTreeNode.Icon = EntityImage.GetSmallImage(Proxy, CurrentEntity.EntityGuid, false);
                            }
                        }
                    }
                    if (entityNodes != null)
                    {
                        // Nodes are refreshed from the entity manager's cached entity, which the
                        // first pass has just queried. If the entity is no longer cached, the
                        // nodes stay as they are.
                        IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(evt.EntityGuid);
                        if (entity != null)
                        {
                            foreach (EntityDrillDownTreeNode node in entityNodes)
                            {
                                // A name change rewrites both the text and the icon of each node
                                // that shows the entity.
                                if ((evt.ValidFlag & ValidFlags.Name) != 0)
                                {
                                    node.Text = entity.Name;
                                    node.Icon = EntityImage.GetSmallImage(Proxy, entity.EntityGuid, false);
                                }

                                // Owners updates set the node state from AccessStatus for
                                // cardholders and credentials, with Normal giving the active
                                // state. For door access point groups they rebuild the icon. Other
                                // types ignore this flag here.
                                if ((evt.ValidFlag & ValidFlags.Owners) != 0)
                                {
                                    if (evt.EntityType == EntityType.Cardholder)
                                    {
                                        node.SetEntityNodeState(
                                            node.CategoryType, (entity as IBOCardholder).AccessStatus == AccessStatus.Normal);
                                    }
                                    else if (evt.EntityType == EntityType.Credential)
                                    {
                                        node.SetEntityNodeState(
                                            node.CategoryType, (entity as IBOCredential).AccessStatus == AccessStatus.Normal);
                                    }
                                    else if (evt.EntityType == EntityType.DoorAccessPointGroup)
                                    {
                                        node.Icon = EntityImage.GetSmallImage(Proxy, entity.EntityGuid, false);
                                    }
                                }

                                // Running updates are applied only to types that support a running
                                // state.
                                if ((evt.ValidFlag & ValidFlags.Running) != 0
                                    && evt.EntityType.DoesSupportRunning())
                                {
                                    node.SetEntityNodeState(node.CategoryType, entity.Running);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when an entity was deleted. You can then update your tree node to reflect the changes
        /// </summary>
        protected virtual void OnEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Each removed entity's nodes are detached from their parent categories, and its guid
            // is dropped from the monitored table.
            foreach (EventInsertData evt in e.Updates)
            {
                List<EntityDrillDownTreeNode> entityNodes = null;
                lock (m_oSyncLock)
                {
                    if (m_fDisposed)
                    {
                        return;
                    }
                    entityNodes = m_htMonitoredEntities[evt.EntityGuid] as List<EntityDrillDownTreeNode>;
                }
                if (entityNodes != null)
                {
                    foreach (EntityDrillDownTreeNode node in entityNodes)
                    {
                        // A node whose parent is not a category node stays in place, but it is
                        // still forgotten once the entry is removed.
                        CategoryDrillDownTreeNode category = node.Parent as CategoryDrillDownTreeNode;
                        if (category != null)
                        {
                            category.Remove(node);
                        }
                    }
                    lock (m_oSyncLock)
                    {
                        m_htMonitoredEntities.Remove(evt.EntityGuid);
                    }
                }
            }
        }

        /// <summary>
        /// Called before a tree view item is expanded.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnBeforeExpandDrillDownTreeNode(object sender, RoutedEventArgs e)
        {
            // A category is populated only once. The flag is set before PopulateCategory, so later
            // expansions reuse the loaded items. Insert, Remove and Edit call PopulateCategory
            // directly when they need a reload.
            CategoryDrillDownTreeNode catNode = sender as CategoryDrillDownTreeNode;
            if (catNode != null
                && !catNode.IsCategoryPopulated)
            {
                catNode.IsCategoryPopulated = true;
                PopulateCategory(catNode.Category);
            }
        }

        /// <summary>
        /// Triggers the PropertyChanged event
        /// </summary>
        /// <param name="e">Event args</param>
        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion Event handlers.

        #region Methods

        /// <summary>
        /// Add excluded items from the tree for a category
        /// </summary>
        /// <param name="oCatNode">The category node</param>
        /// <param name="excludedItems">Entities already in, it can be removed from the possiblity</param>
        public virtual void AddExcludedItem(CategoryDrillDownTreeNode oCatNode, List<Guid> excludedItems)
        {
            // In the partition category the system partition can never be picked. Example:
            // excludedItems [A] becomes [A, SystemPartition], and a second call adds nothing
            // because of the Contains check.
            if (oCatNode.Category == m_guidPartitionCategory)
            {
                if(!excludedItems.Contains(Guids.SystemPartition))
                    excludedItems.Add(Guids.SystemPartition);
            }

            // The base AllowSystemEntities returns true, so without an override the default system
            // guids stay selectable. An override returning false for a category adds each of
            // Guids.DefaultSystemGuids once.
            if (AllowSystemEntities(oCatNode.Category))
            {
                return;
            }

            foreach (Guid guid in Guids.DefaultSystemGuids)
            {
                if (!excludedItems.Contains(guid))
                {
                    excludedItems.Add(guid);
                }
            }
        }

        /// <summary>
        /// Can edit the current entity.
        /// </summary>
        /// <param name="drillDownTreeNode">The tree node of the entity.</param>
        /// <returns>
        /// True if can edit it, otherwise false.
        /// </returns>
        public virtual bool CanEdit(IDrillDownTreeNode drillDownTreeNode)
        {
            // Only action nodes are editable in the base class, and Edit relies on this check.
            return (drillDownTreeNode is ActionDrillDownTreeNode);
        }

        /// <summary>
        /// Determines whether this instance can insert children the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        /// <returns>
        ///   <c>true</c> if this instance can insert the specified drill down tree node; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanInsert(IDrillDownTreeNode drillDownTreeNode)
        {
            // Adding a partition needs Create access on the current entity for the logged-on user.
            // Every category then goes through the shared CanInsertOrRemove rules.
            if (drillDownTreeNode is CategoryDrillDownTreeNode drillNode)
            {
                if (drillNode.Category == m_guidPartitionCategory
                   && !this.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Create, this.CurrentEntity.EntityGuid))
                {
                    return false;
                }
            }

            return CanInsertOrRemove(drillDownTreeNode);
        }

        /// <summary>
        /// Determines whether [has entity modify right] [the specified entity].
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="dridllDownTreeNode">The dridll down tree node.</param>
        /// <returns>
        ///   <c>true</c> if [has entity modify right] [the specified entity]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanModifyEntity(IBOEntity entity, IDrillDownTreeNode dridllDownTreeNode)
        {
            // Depends only on the entity's read-only flag; the node argument plays no part here.
            return !entity.IsReadOnly;
        }

        /// <summary>
        /// Determines whether this instance can navigate to the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can navigate to] [the specified node]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanNavigateTo(IDrillDownTreeNode drillDownTreeNode)
        {
            if (drillDownTreeNode == null)
                return false;

            bool canNavigate = false;
            if (drillDownTreeNode.CanNavigateTo)
            {
                // Entity nodes can be navigated to only when the entity is in the entity manager
                // cache and not hidden from the UI. Action nodes always can, and any other node
                // type stays false. A null node, or a node whose own CanNavigateTo is false, gives
                // false.
                if (drillDownTreeNode is EntityDrillDownTreeNode)
                {
                    Guid entityGuid = ((EntityDrillDownTreeNode)drillDownTreeNode).EntityGuid;
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                    if (entity != null)
                    {
                        canNavigate = !entity.HiddenFromUI;
                    }
                }
                else if (drillDownTreeNode is ActionDrillDownTreeNode)
                {
                    canNavigate = true;
                }
            }

            return canNavigate;
        }

        /// <summary>
        /// Determines whether this instance can remove the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can remove] [the specified node]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CanRemove(IDrillDownTreeNode drillDownTreeNode)
        {
            // The placeholders for an empty category or for an over-limit count can never be
            // removed.
            if (drillDownTreeNode is EmptyDrillDownTreeNode || drillDownTreeNode is ItemsCountDrillDownTreeNode)
                return false;

            // The node's tree parent decides which rules apply, and role categories never allow
            // removal.
            if (drillDownTreeNode?.ToTreeViewItem().Parent is CategoryDrillDownTreeNode categoryDrillDownTree)
            {
                if (categoryDrillDownTree.CategoryType == EntityType.Role)
                {
                    return false;
                }

                // Partition rules are checked before the generic insert and remove gate.
                if (categoryDrillDownTree.CategoryType == EntityType.Partition)
                {
                    var partitions = CurrentEntity.Partitions;
                    // Applies when the entity has at most one partition and is not a privileged
                    // entity with parents. Removal is then refused if that partition is the root
                    // or system partition, or if the root partition is not in the entity manager.
                    // Example: an entity whose only partition is RootPartition cannot lose it. One
                    // whose only partition is P can, provided the root partition entity is loaded.
                    if (partitions.Count <= 1)
                    {
                        if (!(CurrentEntity is IBOPrivilegedEntity privilegedEntity)
                             || privilegedEntity.Parents.Count == 0)
                        {
                            if (partitions.Contains(Guids.RootPartition) || partitions.Contains(Guids.SystemPartition))
                            {
                                return false;
                            }

                            if (Proxy.EntityManager.GetEntity<IBOEntity>(Guids.RootPartition) == null)
                            {
                                return false;
                            }
                        }
                    }

                    // For the partition node itself, the system partition can never be removed and
                    // the user needs Update access on the current entity. A shared partition must
                    // also be running.
                    if (drillDownTreeNode is EntityDrillDownTreeNode entityDrillDownTreeNode)
                    {
                        if (entityDrillDownTreeNode.EntityGuid == Guids.SystemPartition)
                        {
                            return false;
                        }

                        if (!this.Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Update, this.CurrentEntity.EntityGuid))
                        {
                            return false;
                        }

                        var partition = Proxy.EntityManager.GetEntity<IBOEntity>(entityDrillDownTreeNode.EntityGuid);
                        if (partition != null && partition.Shared)
                        {
                            if (!partition.Running)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            // Finally, the parent category must pass CanInsertOrRemove, the same rules that govern
            // insertion.
            return CanInsertOrRemove(drillDownTreeNode?.ToTreeViewItem().Parent as IDrillDownTreeNode);
        }

        /// <summary>
        /// Edits the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        public virtual void Edit(IDrillDownTreeNode drillDownTreeNode)
        {
            // The node must sit directly under a category, because that category is repopulated
            // after a successful edit.
            CategoryDrillDownTreeNode catNode = drillDownTreeNode.ToTreeViewItem().Parent as CategoryDrillDownTreeNode;
            if (catNode == null)
            {
                return;
            }

            if (CanEdit(drillDownTreeNode))
            {
                if (drillDownTreeNode is ActionDrillDownTreeNode
                    && EditAction((ActionDrillDownTreeNode)drillDownTreeNode))
                {
                    // EditAction returns true only when the dialog was accepted; the category then
                    // reloads its actions.
                    PopulateCategory(catNode.Category);
                }
            }
        }

        /// <summary>
        /// Ends the edit.
        /// </summary>
        public void EndEdit()
        {
            // Ends every edit that BeginEdit opened, in the order they were opened, and then
            // forgets those entities.
            foreach (IBOEntity entity in m_editedEntities)
            {
                entity.EndEdit();
            }
            m_editedEntities.Clear();
        }

        /// <summary>
        /// Exclude present items from the selection.
        /// </summary>
        /// <param name="nodes">The tree view nodes</param>
        /// <param name="excludedGuids">The exclusion guid is updated by the nodes guids</param>
        public virtual void ExcludePresentItems(ItemCollection nodes, List<Guid> excludedGuids)
        {
            // The foreach casts every item to DrillDownTreeNode, but only entity nodes contribute.
            // Loading, empty and count placeholders therefore add nothing. Duplicates are skipped,
            // so excludedGuids grows only by the distinct entity guids shown.
            foreach (DrillDownTreeNode node in nodes)
            {
                EntityDrillDownTreeNode entityDrillDownTreeNode = node as EntityDrillDownTreeNode;
                if (entityDrillDownTreeNode != null
                    && !excludedGuids.Contains(entityDrillDownTreeNode.EntityGuid))
                {
                    excludedGuids.Add(entityDrillDownTreeNode.EntityGuid);
                }
            }
        }

        /// <summary>
        /// Gets the category nodes.
        /// </summary>
        /// <returns>
        /// An observable collection.
        /// </returns>
        public virtual ObservableCollection<IDrillDownTreeNode> GetCategoryNodes()
        {
            ObservableCollection<IDrillDownTreeNode> result = new ObservableCollection<IDrillDownTreeNode>();
            // Categories are rebuilt from scratch under the lock: custom ones first, then the
            // static ones, each registration adding to m_categories.
            lock (m_oSyncLock)
            {
                m_categories.Clear();
                RegisterCustomCategoryNodes();
                RegisterStaticCategoryNodes();

                foreach (CategoryDrillDownTreeNode category in m_categories.Values)
                {
                    // Hooks up the lazy population handler. Categories start collapsed, so their
                    // first expansion triggers loading.
                    category.Expanded += OnBeforeExpandDrillDownTreeNode;
                    category.IsExpanded = false;
                    category.Foreground = Brushes.White;
                    // Categories whose type the feature manager reports as unavailable stay in
                    // m_categories but are not shown.
                    if (FeatureAvailabilityManager.Instance.IsAvailable(category.CategoryType))
                    {
                        result.Add(category);
                    }
                }
            }

            return result;
        }

        /// <summary>
        ///  Register the properties of a workspace
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(IWorkspace workspace)
        {
            // Proxy must be set before SubscribeToProxy and UpdateHasMultiplePartitions, which
            // both read it. HasMultiplePartitions in turn decides whether the partition category
            // can be registered later.
            Guard.NotNull(workspace, "workspace");
            Workspace = workspace;
            Proxy = workspace.Proxy;

            SubscribeToProxy(true);

            UpdateHasMultiplePartitions();
            AllowMultipleSelection = true;
        }

        /// <summary>
        /// Inserts an entity using Guid array.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node.</param>
        public void Insert(IDrillDownTreeNode drillDownTreeNode)
        {
            // Works only on a category node. The action category opens the action dialog, and
            // every other category opens a search dialog.
            CategoryDrillDownTreeNode catNode = drillDownTreeNode as CategoryDrillDownTreeNode;
            if (catNode == null)
            {
                return;
            }

            if (CanInsert(drillDownTreeNode))
            {
                if (catNode.Category == m_guidActionsCategory)
                {
                    if (InsertAction())
                    {
                        PopulateCategory(catNode.Category);
                    }
                }
                else
                {
                    // A null or empty result means the dialog was cancelled or nothing was chosen,
                    // and then nothing happens.
                    List<Guid> lstInsertedPartitions = GetInsertedEntities(catNode);

                    if (lstInsertedPartitions != null
                        && lstInsertedPartitions.Count > 0)
                    {
                        // On success, Modified is raised and the category reloads. On failure,
                        // EndEdit closes the edit that InsertSpecific may already have begun.
                        if (InsertSpecific(catNode, lstInsertedPartitions))
                        {
                            FireConfigurationChanged();
                            PopulateCategory(catNode.Category);
                        }
                        else
                        {
                            EndEdit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populates the category.
        /// </summary>
        /// <param name="categoryGuid">The category GUID.</param>
        public virtual void PopulateCategory(Guid categoryGuid)
        {
            // Runs under the lock, so a category is never queued after disposal. The category's
            // ThreadProc then runs on a thread-pool thread with the category guid as its state.
            // Unregistered categories, and those without a ThreadProc, are ignored.
            lock (m_oSyncLock)
            {
                if (!m_fDisposed)
                {
                    CategoryDrillDownTreeNode category;
                    if (m_categories.TryGetValue(categoryGuid, out category)
                        && category.ThreadProc != null)
                    {
                        // Enqueue populate work item
                        ThreadPool.QueueUserWorkItem(category.ThreadProc, category.Category);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the specified drill down tree node.
        /// </summary>
        /// <param name="drillDownTreeNode">The drill down tree node to remove.</param>
        public virtual void Remove(IDrillDownTreeNode drillDownTreeNode)
        {
            // Removal starts from the node's parent category; nodes that are not under a category
            // are ignored.
            CategoryDrillDownTreeNode catDrillDown =
                drillDownTreeNode.ToTreeViewItem().Parent as CategoryDrillDownTreeNode;

            if (catDrillDown == null)
                return;

            if (CanRemove(drillDownTreeNode))
            {
                // For entity nodes, removing the only item of the partition category first asks
                // ConfirmRemoveLastPartition. A refusal stops before anything changes.
                if (drillDownTreeNode is EntityDrillDownTreeNode)
                {
                    // See if we're removing last partition
                    if (catDrillDown.Category == this.m_guidPartitionCategory &&
                        catDrillDown.Items.Count == 1 && !ConfirmRemoveLastPartition())
                    {
                        return;
                    }

                    // Once RemoveSpecific succeeds, the node is detached at once, Modified is
                    // raised, and the category reloads from the entity's new state.
                    if (RemoveSpecific(drillDownTreeNode as EntityDrillDownTreeNode))
                    {
                        if (((EntityDrillDownTreeNode)drillDownTreeNode).Parent is CategoryDrillDownTreeNode categoryDrillDownTreeNode)
                        {
                            categoryDrillDownTreeNode.Remove(drillDownTreeNode);
                        }
                        FireConfigurationChanged();
                        PopulateCategory(catDrillDown.Category);
                    }
                }
                else if (drillDownTreeNode is ActionDrillDownTreeNode)
                {
                    // Action nodes are removed by id directly on the owning entity, cast to
                    // TBOEntity, and then the category reloads.
                    ActionDrillDownTreeNode actionDrillDownTreeNode = (ActionDrillDownTreeNode)drillDownTreeNode;

                    ((TBOEntity)actionDrillDownTreeNode.Entity).RemoveEvent2Action(actionDrillDownTreeNode.Id);
                    FireConfigurationChanged();
                    PopulateCategory(catDrillDown.Category);
                }
            }
        }

        /// <summary>
        /// Reset the node to resetup the tree view root if the current entity has changed
        /// </summary>
        public void Reset()
        {
            // Only the cached root, the categories and the extra node texts are dropped. The next
            // read of Root or Nodes rebuilds them for the current CurrentEntity.
            m_node = null;
            m_nodes = null;
            m_nodesAditionnalText.Clear();
            UpdateHasMultiplePartitions();
        }

        /// <summary>
        /// Subscribe/unsuscribe to the datastore.
        /// </summary>
        /// <param name="fSubscribe">True to subscribe, otherwise false.</param>
        public void SubscribeToProxy(bool fSubscribe)
        {
            // The flag makes repeated calls with the same value do nothing, so handlers are never
            // attached twice or detached when absent.
            if (fSubscribe != m_fSubscribedToProxy)
            {
                if (fSubscribe)
                {
                    Proxy.EntityManager.EntityAdded += OnEntityAdded;
                    Proxy.EntityManager.EntityRemoved += OnEntityRemoved;
                    Proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
                }
                else
                {
                    Proxy.EntityManager.EntityAdded -= OnEntityAdded;
                    Proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
                    Proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
                }
                m_fSubscribedToProxy = fSubscribe;
            }
        }

        /// <summary>
        /// Updates the record each time it receives an event.
        /// </summary>
        /// <param name="oEvent">Event to parse.</param>
        /// <param name="fLocalUpdate">Set to true if it is a local event.</param>
        /// <param name="fIsLast">Set to true if is the last event in a bundle.</param>
        /// <returns>
        ///   <c>true</c> if need update, otherwise false.
        /// </returns>
        public virtual bool UpdateNeeded(EventUpdateData oEvent, bool fLocalUpdate, bool fIsLast)
        {
            // The base class never asks for an update.
            return false;
        }
        #endregion Methods

        #region Non Public Methods

        /// <summary>
        /// Can insert or remove the node.
        /// </summary>
        /// <param name="drillDownTreeNode">The node.</param>
        /// <returns>True if the node can be inserted/removed, otherwise false.</returns>
        protected bool CanInsertOrRemove(IDrillDownTreeNode drillDownTreeNode)
        {
            // Shared gate for Insert and Remove. Any of these gives false: a null node, a Role or
            // Device category, a null CurrentEntity, the system partition as CurrentEntity, or a
            // partition category when the entity already sits in the system partition. Otherwise
            // the category's own CanInsertChildren decides.
            CategoryDrillDownTreeNode catNode = drillDownTreeNode as CategoryDrillDownTreeNode;
            if (catNode == null)
            {
                return false;
            }
            if (catNode.CategoryType == EntityType.Role || catNode.CategoryType == EntityType.Device)
            {
                return false;
            }

            if (CurrentEntity == null || CurrentEntity.EntityGuid == Guids.SystemPartition)
            {
                return false;
            }

            if (catNode.Category == m_guidPartitionCategory
                && CurrentEntity.Partitions.Contains(Guids.SystemPartition))
            {
                return false;
            }

            return catNode.CanInsertChildren;
        }

        /// <summary>
        /// Check if the system entity are allowed
        /// </summary>
        /// <returns>
        /// True if system entity are allowed.
        /// </returns>
        protected virtual bool AllowSystemEntities(Guid guidCategory)
        {
            // The default keeps system entities selectable, which makes AddExcludedItem stop after
            // applying its partition rule.
            return true;
        }

        /// <summary>
        /// Quite often you'll need to do something before the query is launch. For exemple if you want
        /// to change the search location, add covirdences, etc...
        /// </summary>
        /// <param name="query">The query</param>
        /// <param name="oCatNode">The category node</param>
        protected virtual void BeforeInsertQueryLaunched(IEntityQuery query, CategoryDrillDownTreeNode oCatNode)
        {
            // Only the partition category's page query is narrowed; other categories and other
            // query types pass through unchanged.
            if (oCatNode.Category.Equals(m_guidPartitionCategory))
            {
                EntityPageQuery entQuery = query as EntityPageQuery;
                if (entQuery != null)
                {
                    //No disbaled/deleted partition
                    entQuery.State.StateMustBeOff(States.Disabled);
                    // A synchronised entity cannot receive partitions that themselves have
                    // external parents.
                    if (CurrentEntity.Synchronised)
                    {
                        //No partition associed with an external partition
                        entQuery.State.StateMustBeOff(States.HasExternalParents);
                    }

                    // Non-administrators are limited to the partitions in which they hold the
                    // entity type's Create privilege. Example: allowed partitions [P1, P2]
                    // restrict the results to those two.
                    if (!Proxy.IsAdministrator)
                    {
                        IList<Guid> allowedPartitions = RetrieveAllowedPartitions();
                        if (allowedPartitions.Count > 0)
                        {
                            entQuery.EntityGuids.AddRange(allowedPartitions);
                        }
                        else
                        {
                            // Makes the search return nothing if we dont have any allowed partition
                            entQuery.EntityGuids.Add(Guid.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Begin to edit an entity
        /// </summary>
        /// <param name="entity">Entity</param>
        protected void BeginEdit(IBOEntity entity)
        {
            // Skips an entity that this class already opened or that is being edited elsewhere.
            // The entity is recorded only if BeginEdit succeeds, so EndEdit never closes an edit
            // this class did not open.
            if (entity != null
                && !m_editedEntities.Contains(entity)
                && !entity.IsBeingEdited)
            {
                if (entity.BeginEdit())
                {
                    m_editedEntities.Add(entity);
                }
            }
        }

        /// <summary>
        /// Build the tree node base on entity properties.
        /// </summary>
        /// <param name="category">The guid of the category.</param>
        /// <param name="entityName">Name of the entity.</param>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="entityGuid">The entity guid.</param>
        /// <param name="proxy">The proxy.</param>
        /// <returns>An entity drill down tree node instance.</returns>
        protected virtual EntityDrillDownTreeNode BuidEntityTreeNode(
            Guid category,
            string entityName,
            EntityType entityType,
            Guid entityGuid,
            IDatastoreProxy proxy)
        {
            // Virtual hook so a derived class can return a specialised node. SetEntityInTree calls
            // it for every entity before styling the result.
            EntityDrillDownTreeNode drilldownBase = new EntityDrillDownTreeNode(entityName, entityType, entityGuid, proxy);
            return drilldownBase;
        }

        /// <summary>
        /// Ask for confirmation if the last partition must be removed.
        /// </summary>
        /// <returns>True if user wants to continue removal.</returns>
        protected virtual bool ConfirmRemoveLastPartition()
        {
            bool result = true;
            // Confirmation is needed only when the root partition is not in the entity manager;
            // otherwise removal goes ahead without asking. Only a Yes answer continues, and any
            // other answer gives false.
            IBOEntity rootPartition = Proxy.EntityManager.GetEntity<IBOEntity>(Guids.RootPartition);

            if (rootPartition == null)
            {
                // The resource message takes the entity name as its first format argument.
                string message = TLanguage.GetString(10204);

                EmoMessageBoxResult messageBoxResult = EmoMessageBox.Show(
                    String.Format(message, CurrentEntity.Name),
                    String.Empty,
                    TLanguage.GetString(2322), //Messages
                    TLanguage.GetString(1967), //Yes
                    EmoMessageBoxImage.Warning,
                    EmoMessageBoxInput.Cancel,
                    (Window)null);

                result = (messageBoxResult.Input == EmoMessageBoxInput.Yes);
            }

            return result;
        }

        /// <summary>
        /// Edits the action. Should be overriden by second level class.
        /// </summary>
        /// <param name="actionNode">The action.</param>
        /// <returns>
        /// True if the configuration changed, otherwise false.
        /// </returns>
        protected virtual bool EditAction(ActionDrillDownTreeNode actionNode)
        {
            // Without a configuration service, the edit counts as not done. Otherwise the dialog
            // is disposed after it closes, and only an accepted result counts.
            IConfigurationService configurationService =
                Workspace.Services.Get<IConfigurationService>();
            if (configurationService != null)
            {
                using (CustomWindow dlg = configurationService.CreateEntityActionDlg(
                    actionNode.Entity.EntityGuid,
                    actionNode.Id))
                {
                    return dlg.ShowDialog() == true;
                }
            }
            return false;
        }

        /// <summary>
        /// The configuration changed
        /// </summary>
        public event EventHandler<EventArgs> Modified;

        /// <summary>
        /// Fire the configuration changed event
        /// </summary>
        protected void FireConfigurationChanged()
        {
            // Listeners run synchronously on the caller's thread; with none attached, nothing
            // happens.
            if (Modified != null)
            {
                Modified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the name of the entity type.
        /// </summary>
        /// <param name="eType">Type of the entity.</param>
        /// <param name="fPlural">if set to <c>true</c> plural [f plural].</param>
        /// <param name="fUpper">if set to <c>true</c> upper [f upper].</param>
        /// <returns></returns>
        protected string GetEntityTypeName(EntityType eType, bool fPlural, bool fUpper)
        {
            // Example: fPlural true with fUpper false picks PluralNameLowerCaseResourceID, while
            // fPlural false ignores fUpper and uses NameResourceID. A type without a definition
            // yields an empty string.
            EntityTypeDefinition oDef = GlobalTypes.GetEntityDefinition(eType);
            if (oDef != null)
            {
                return TLanguage.GetString(
                    fPlural
                        ? fUpper ? oDef.PluralNameUpperCaseResourceID : oDef.PluralNameLowerCaseResourceID
                        : oDef.NameResourceID);
            }
            return String.Empty;
        }

        /// <summary>
        /// Gets the EntityType's small image.
        /// </summary>
        protected SmallImage GetEntityTypeSmallImage(EntityType eType)
        {
            return eType.GetSmallImage();
        }

        /// <summary>
        /// Get the guids to insert.
        /// </summary>
        /// <param name="oCatNode">The node where to insert entities.</param>
        /// <returns>
        /// List of inserted partitions' guids.
        /// </returns>
        protected virtual List<Guid> GetInsertedEntities(CategoryDrillDownTreeNode oCatNode)
        {
            // The search dialog is disposed on every path. Its type filter comes from the
            // category, and BeforeInsertQueryLaunched narrows each query the dialog runs.
            using (SearchDlg searchDlg = new SearchDlg(Workspace))
            {
                searchDlg.AllowsMultipleSelection = AllowMultipleSelection;

                EntityTypeDataFilterSet @set = GetSelectedEntityTypeFilter(oCatNode);
                searchDlg.SetEntityTypeFilters(@set, true);

                EventHandler<BeforeQueryLaunchedEventArgs> beforeQueryLaunch
                    = (sender, e) => this.BeforeInsertQueryLaunched(e.Query, oCatNode);
                searchDlg.BeforeQueryLaunched += beforeQueryLaunch;

                // Excludes the current entity itself, the items AddExcludedItem adds for the
                // category, and every entity already shown under it. The user can therefore pick
                // only new relations.
                List<Guid> excludedGuids = new List<Guid>() { this.CurrentEntity.EntityGuid };

                AddExcludedItem(oCatNode, excludedGuids);

                this.ExcludePresentItems(oCatNode.Items, excludedGuids);

                searchDlg.SetExcludedItems(excludedGuids);

                // Only an accepted dialog with at least one selection returns guids; anything else
                // gives null.
                if (searchDlg.ShowDialog() == true)
                {
                    if (searchDlg.SelectedGuidItems.Count > 0)
                    {
                        return searchDlg.SelectedGuidItems;
                    }
                }
                searchDlg.BeforeQueryLaunched -= beforeQueryLaunch;
            }

            return null;
        }

        /// <summary>
        /// Get this category entity type filter
        /// </summary>
        /// <param name="oCatNode">current category node</param>
        /// <returns></returns>
        protected virtual EntityTypeDataFilterSet GetSelectedEntityTypeFilter(CategoryDrillDownTreeNode oCatNode)
        {
            // Virtual so a derived class can search with a filter other than the category's own.
            return oCatNode.EntityTypeFilter;
        }

        /// <summary>
        /// Choose action that the entity will perform. Should be overriden by second level class.
        /// </summary>
        /// <returns>
        /// True if the configuration changed, otherwise false.
        /// </returns>
        protected virtual bool InsertAction()
        {
            // Opens the action dialog for the current entity; an accepted dialog makes Insert
            // reload the category.
            IConfigurationService configurationService = Workspace.Services.Get<IConfigurationService>();
            if (configurationService != null)
            {
                using (CustomWindow dlg = configurationService.CreateEntityActionDlg(CurrentEntity.EntityGuid))
                {
                    return dlg.ShowDialog() == true;
                }
            }
            return false;
        }

        /// <summary>
        /// Insert the list of entities inside the tree. The method works on the current thread, the
        /// tree is refreshed on the UI thread.
        /// </summary>
        /// <param name="actions">Action to insert</param>
        /// <param name="guidCategory">Category guid</param>
        protected virtual void InsertInTree(IDictionary<IBOEntity, IList<IActionEventInfo>> actions,
                                            Guid guidCategory)
        {
            // Building the action nodes and attaching them both run on the dispatcher thread. One
            // node is created per action of each entity, and an empty dictionary ends with the
            // empty placeholder.
            Action insertInTreeAction = () =>
            {
                List<ActionDrillDownTreeNode> nodes = new List<ActionDrillDownTreeNode>();
                foreach (KeyValuePair<IBOEntity, IList<IActionEventInfo>> entry in actions)
                {
                    foreach (IActionEventInfo action in entry.Value)
                    {
                        nodes.Add(new ActionDrillDownTreeNode(entry.Key, action, Proxy));
                    }
                }

                AddCategoryChildNode(guidCategory, nodes.ToArray());
            };

            // Dispatcher belongs to the thread this object was created on. Thread-pool populate
            // callbacks can therefore call this method while the tree is still changed on the UI
            // thread.
            Dispatcher.BeginInvoke(insertInTreeAction);
        }

        /// <summary>
        /// Replaces the children of a category by the given nodes.
        /// </summary>
        /// <param name="guidCategory">The category guid.</param>
        /// <param name="arrTreeNodes">The nodes to add.</param>
        public void AddCategoryChildNode(Guid guidCategory, DrillDownTreeNode[] arrTreeNodes)
        {
            try
            {
                // Reading Root and Nodes builds them if needed. Each category matching the guid
                // has its items replaced, and an empty array leaves a single empty placeholder
                // instead of the loading one.
                if (Root != null)
                {
                    foreach (CategoryDrillDownTreeNode cat in Nodes)
                    {
                        if (cat.Category.Equals(guidCategory))
                        {
                            cat.Items.Clear();
                            if (arrTreeNodes.Length == 0)
                            {
                                cat.Items.Add(new EmptyDrillDownTreeNode());
                            }
                            else
                            {
                                foreach (DrillDownTreeNode node in arrTreeNodes)
                                {
                                    cat.Items.Add(node);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // This is to notify object waiting for the drilldown to finish populating its initial
                // nodes.
                if (this.PopulationCompleted != null)
                {
                    // Raised in finally, so waiters are notified even when the category is missing
                    // or filling it throws.
                    this.PopulationCompleted(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Insert the list of entities inside the tree. The method works on the current thread, the
        /// tree is refreshed on the UI thread.
        /// </summary>
        /// <param name="guids">The list of entity guids to insert.</param>
        /// <param name="guidCategory">The guid category to insert in.</param>
        protected virtual void InsertInTree(IList<Guid> guids, Guid guidCategory)
        {
            Action insertInTreeAction = () =>
            {
                // A null list adds nothing and never raises PopulationCompleted.
                if (guids != null)
                {
                    // When there are too many items, a count is shown instead of the entities.
                    // Example: 501 guids replace the category content with one
                    // ItemsCountDrillDownTreeNode(501), while exactly 500 go through the normal
                    // query. The shortcut needs the category to be registered.
                    if (guids.Count > MaximumNumberOfDisplayedEntities
                        && this.m_categories.ContainsKey(guidCategory))
                    {
                        var cat = this.m_categories[guidCategory];
                        if (cat != null)
                        {
                            cat.Items.Clear();
                            cat.Items.Add(new ItemsCountDrillDownTreeNode(guids.Count));
                            return;
                        }
                    }

                    //We will make a subset of the guids to retrieve the missing properties.
                    List<Guid> subGuids = new List<Guid>(guids);
                    List<IBOEntity> entities = new List<IBOEntity>();
                    EntityGuidQuery query = new EntityGuidQuery();
                    // Entities missing from the entity manager cache, or hidden from the UI, are
                    // skipped here and never shown. The rest are queued for the properties the
                    // nodes display, with AccessStatus added for cardholders.
                    foreach (Guid entGuid in subGuids)
                    {
                        IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entGuid);
                        if (entity != null && !entity.HiddenFromUI)
                        {
                            ValidFlags validFlags = ValidFlags.Guid |
                                                    ValidFlags.Owners |//for missing prefetch on partition icon
                                                    ValidFlags.Running |
                                                    ValidFlags.Partitions |
                                                    ValidFlags.Parents |
                                                    ValidFlags.Name |
                                                    ValidFlags.EntityImage;
                            if (entity.Type == EntityType.Cardholder)
                            {
                                validFlags |= ValidFlags.AccessStatus;
                            }

                            query.AddQuery(entGuid, entity.Type, validFlags);
                            entities.Add(entity);
                        }
                    }

                    // The entity list and the category guid travel as the async state, and
                    // CompleteInsertInTree unpacks them in the same order.
                    object[] stateInfo = new object[] { entities, guidCategory };
                    // Starts the query without blocking the UI thread; CompleteInsertInTree runs
                    // when the query completes.
                    Proxy.EntityManager.BeginEntityQuery(query, CompleteInsertInTree, stateInfo);
                }
            };

            Dispatcher.BeginInvoke(insertInTreeAction);
        }

        private void CompleteInsertInTree(IAsyncResult result)
        {
            try
            {
                // A failed query is logged, and the tree is still filled from whatever data the
                // entities already hold.
                Proxy.EntityManager.EndEntityQuery(result);
            }
            catch (Exception e) { GlobalLogManager.GetClassLogger(GetType()).Warning?.Trace(e, "InsertInTree query failed"); }

            Action insertInTreeAction = SetEntityInTree;
            // The tree is built on the dispatcher, whichever thread the proxy completes the query
            // on.
            Dispatcher.BeginInvoke(insertInTreeAction);

            void SetEntityInTree()
            {
                // A state that does not match the two-element layout produced by InsertInTree
                // leaves the category unchanged and raises nothing.
                if (result.AsyncState is object[] stateInfo && stateInfo.Length == 2
                    && stateInfo[0] is List<IBOEntity> entities && stateInfo[1] is Guid guid)
                {
                    List<EntityDrillDownTreeNode> nodes = new List<EntityDrillDownTreeNode>(entities.Count);
                    foreach (IBOEntity entity in entities)
                    {
                        // Each node starts from the entity's name and type. The branches below
                        // then adjust its colour, icon, text or goto target by type.
                        EntityDrillDownTreeNode node = BuidEntityTreeNode(guid, entity.Name, entity.Type,
                                entity.EntityGuid, Proxy);
                        nodes.Add(node);

                        // Running devices show white, stopped ones red.
                        if (entity.Type == EntityType.Device)
                        {
                            node.Foreground =
                                entity.Running ? Brushes.White : Brushes.Red;
                        }
                        else if (entity.Type == EntityType.EntityForm)
                        {
                            // An entity form gets the external-system icon when the current entity
                            // is an Archiver role and the form's master role is a different
                            // entity.
                            IBORole roleEntity = Proxy.EntityManager.GetEntity<IBORole>(this.CurrentEntity.EntityGuid);

                            if (roleEntity != null && roleEntity.RoleType == RoleGuids.Archiver && entity.Owners != null && entity.Owners.MasterRole != this.CurrentEntity.EntityGuid)
                            {
                                node.Icon = ImageProvider.GetImageSource(SmallImage.ExternalSystem);
                            }
                        }
                        else if (entity.Type.IsAccessPointGroup()
                                 || entity.Type == EntityType.Area
                                 || entity.Type == EntityType.Schedule
                                 || entity.Type == EntityType.User
                                 || entity.Type == EntityType.Input
                                 || entity.Type == EntityType.Output
                                 || entity.Type == EntityType.LogicalID
                                 || entity.Type == EntityType.Role)
                        {
                            // Groups, areas, schedules, users, inputs, outputs, logical ids and
                            // roles follow the same running colour rule as devices.
                            node.Foreground =
                                entity.Running ? Brushes.White : Brushes.Red;
                        }
                        else if (entity.Type == EntityType.Credential)
                        {
                            // Credentials, cardholders and visitors show white when their access
                            // status is Normal and gray otherwise.
                            node.Foreground = ((IBOCredential)entity).AccessStatus == AccessStatus.Normal
                                                  ? Brushes.White
                                                  : Brushes.Gray;
                        }
                        else if (entity.Type == EntityType.Cardholder || entity.Type == EntityType.Visitor)
                        {
                            IBOCardholder cardholder = (IBOCardholder)entity;
                            node.Foreground = cardholder.AccessStatus == AccessStatus.Normal
                                                  ? Brushes.White
                                                  : Brushes.Gray;
                        }
                        else if (entity.Type == EntityType.User ||
                                 entity.Type == EntityType.Input ||
                                 entity.Type == EntityType.Output ||
                                 entity.Type == EntityType.LogicalID ||
                                 entity.Type == EntityType.Role)
                        {
                            node.Foreground = entity.Running ? Brushes.White : Brushes.Red;
                        }
                        else if (entity.Type == EntityType.AccessPoint)
                        {
                            IBOAccessPoint accessPoint = entity as IBOAccessPoint;
                            if (accessPoint != null)
                            {
                                // An access point belonging to an elevator or a door is shown
                                // under its owner's name, with the original text in brackets, and
                                // navigation goes to the owner. Example: door "Main", node text
                                // "AP1" and resource text S give "Main (S AP1)". If the door is
                                // not cached, the result after Trim is "(S AP1)".
                                if (accessPoint.Elevator != Guid.Empty)
                                {
                                    string dlgListItem = string.Empty;
                                    IBOElevator elevator = Proxy.EntityManager.GetEntity<IBOElevator>(accessPoint.Elevator);
                                    if (elevator != null)
                                    {
                                        dlgListItem += elevator.Name;
                                    }
                                    dlgListItem = String.Format("{0} ({1} {2})", dlgListItem,
                                                                TLanguage.GetString(4206),
                                                                node.Text).Trim();
                                    node.Text = dlgListItem;
                                    node.OverrideGotoEntityGuid = accessPoint.Elevator;
                                }
                                else if (accessPoint.Door != Guid.Empty)
                                {
                                    string dlgListItem = string.Empty;
                                    IBODoor door = Proxy.EntityManager.GetEntity<IBODoor>(accessPoint.Door);
                                    if (door != null)
                                    {
                                        dlgListItem += door.Name;
                                    }
                                    dlgListItem = string.Format("{0} ({1} {2})", dlgListItem,
                                                                TLanguage.GetString(4216),
                                                                node.Text).Trim();
                                    node.Text = dlgListItem;
                                    node.OverrideGotoEntityGuid = accessPoint.Door;
                                }
                            }
                        }
                        else if (entity.Type == EntityType.Route)
                        {
                            // A route is labelled with the network at its other end. If EndPoint1
                            // is the current entity, EndPoint2's network name is used, otherwise
                            // EndPoint1's. If that network is not cached, the node keeps the route
                            // name.
                            Guid currentEntityGuid = this.CurrentEntity.EntityGuid;
                            IBORoute routeEntity = entity as IBORoute;
                            IBONetwork network;
                            if (routeEntity != null)
                            {
                                if (routeEntity.EndPoint1 == currentEntityGuid)
                                {
                                    network = Proxy.EntityManager.GetEntity<IBONetwork>(routeEntity.EndPoint2);
                                }
                                else
                                {
                                    network = Proxy.EntityManager.GetEntity<IBONetwork>(routeEntity.EndPoint1);
                                }
                                if (network != null)
                                {
                                    node.Text = network.Name;
                                }
                            }
                        }

                        //This is here because layering doesn't really work with drilldown.
                        if (this.m_nodesAditionnalText.ContainsKey(entity.EntityGuid))
                        {
                            // Extra text registered in m_nodesAditionnalText is appended after one
                            // space, so "Lobby" with "(2)" becomes "Lobby (2)".
                            node.Text = string.Format("{0} {1}",
                                node.Text,
                                this.m_nodesAditionnalText[entity.EntityGuid]);
                        }

                        // Each node is recorded under its entity guid so that later change and
                        // removal events can find it. A disposed instance stops here and attaches
                        // nothing.
                        lock (m_oSyncLock)
                        {
                            if (m_fDisposed)
                            {
                                return;
                            }
                            List<EntityDrillDownTreeNode> nodesMonitored =
                                (List<EntityDrillDownTreeNode>)
                                m_htMonitoredEntities[entity.EntityGuid];
                            if (nodesMonitored == null)
                            {
                                nodesMonitored = new List<EntityDrillDownTreeNode>();
                                m_htMonitoredEntities.Add(entity.EntityGuid, nodesMonitored);
                            }
                            nodesMonitored.Add(node);
                        }
                    }

                    // Nodes are sorted in a copied array and then replace the category content in
                    // one call.
                    EntityDrillDownTreeNode[] sortedNodes = new EntityDrillDownTreeNode[nodes.Count];
                    nodes.CopyTo(sortedNodes);
                    m_oQuickSorter.Sort(sortedNodes);

                    AddCategoryChildNode(guid, sortedNodes);
                }
            }
        }

        /// <summary>
        /// Inserts the entity in the has-a relation
        /// </summary>
        /// <param name="oCatNode">The category where the entity is inserted</param>
        /// <param name="lstSelectedValues">The list of entity guid selected that we want to insert</param>
        /// <returns></returns>
        protected virtual bool InsertSpecific(CategoryDrillDownTreeNode oCatNode,
                                              List<Guid> lstSelectedValues)
        {
            // Without a current entity there is nothing to relate. Otherwise the entity is put
            // into edit before any relation changes.
            if (CurrentEntity == null)
            {
                return false;
            }

            BeginEdit(CurrentEntity);

            bool fModified = false;

            // Only the partition category is handled in the base class; any other category returns
            // false unless a subclass overrides this method.
            if (oCatNode.Category.Equals(m_guidPartitionCategory))
            {
                #region Category : Partition

                List<Guid> areas;
                List<Guid> roles;
                List<IBOPartition> partitions;

                partitions = new List<IBOPartition>();
                // A selected guid is kept only if it resolves to a cached partition that the
                // configuration service lets the current user add the entity to; the true argument
                // marks an addition. If none survive, the method returns false.
                foreach (Guid guid in lstSelectedValues)
                {
                    IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(guid);
                    if (partition != null)
                    {
                        IConfigurationService configurationService = Workspace.Services.Get<IConfigurationService>();

                        if (configurationService != null)
                        {
                            if (configurationService.CanAlterEntitiesInPartition(
                                                Workspace.Proxy.CurrentUserGuid,
                                                 new List<IBOEntity> { CurrentEntity },
                                                 partition,
                                                 true))
                            {
                                partitions.Add(partition);
                            }
                        }
                    }
                }
                if (partitions.Count == 0)
                {
                    return false;
                }

                // Have the list of partition selected, we know need to update
                // the lists of guids
                List<Guid> lstSelectedGuids = new List<Guid>();
                areas = new List<Guid>();
                roles = new List<Guid>();
                // Areas, and roles whose type has partition-related children, can carry the new
                // partitions down to their children, so the user is asked first.
                if (CurrentEntity is IBOArea)
                {
                    areas.Add(CurrentEntity.EntityGuid);
                }
                else if (CurrentEntity is IBORole && GlobalTypes.RolesWithPartitionRelatedChildren.Contains(((IBORole)CurrentEntity).RoleType))
                {
                    roles.Add(CurrentEntity.EntityGuid);
                }

                bool fContinueProcess = false;
                EmoWaitingDlg waitDlg = null;
                if (areas.Count > 0
                    || roles.Count > 0)
                {
                    EmoMessageBoxResult messageBoxResult
                        = EmoMessageBox.Show(
                            TLanguage.GetString(9200),
                            String.Empty,
                            TLanguage.GetString(9201),
                            TLanguage.GetString(1967), //Yes
                            TLanguage.GetString(9202),
                            EmoMessageBoxImage.Warning);

                    // Cancel aborts. Yes expands the children on a background task, adds the
                    // current entity, then adds the partitions to all of them. The final
                    // continuation runs on the UI scheduler captured here, marking the change and
                    // stopping the waiting dialog. No limits the change to the current entity.
                    if (messageBoxResult.Input == EmoMessageBoxInput.Cancel)
                    {
                        return false;
                    }
                    if (messageBoxResult.Input == EmoMessageBoxInput.Yes)
                    {
                        // Expand children access
                        TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                        fContinueProcess = true;

                        waitDlg = new EmoWaitingDlg(TLanguage.GetString(9324)); // Please wait a moment
                        Task<List<Guid>> expandChildrenTask = Task<List<Guid>>.Factory.StartNew(() => EntityRelation.ExpandChildrenForAdding(Proxy, areas, roles));
                        expandChildrenTask.ContinueWith(x =>
                            {
                                List<Guid> entitiesAndChildren = expandChildrenTask.Result;
                                entitiesAndChildren.Add(this.CurrentEntity.EntityGuid);
                                var insertTask = Task.Factory.StartNew(() => EntityRelation.AddChildrenExpanded(Proxy, entitiesAndChildren, partitions));
                                insertTask.ContinueWith(y => { fModified = true; waitDlg.IsWaiting = false; waitDlg.WaitingMessages.Clear(); }, uiScheduler);
                            });
                    }
                    else if (messageBoxResult.Input == EmoMessageBoxInput.No)
                    {
                        lstSelectedGuids.Add(CurrentEntity.EntityGuid);
                    }
                }
                else
                {
                    lstSelectedGuids.Add(CurrentEntity.EntityGuid);
                }
                // The propagating path waits behind the modal waiting dialog, centred on the
                // active monitor's window. Every other path, including No and entities that are
                // neither areas nor such roles, adds the partitions synchronously and returns that
                // result.
                if (fContinueProcess)
                {
                    if (waitDlg != null)
                    {
                        waitDlg.Owner = Workspace.ActiveMonitor.Window;
                        waitDlg.WindowStartupLocation =
                        System.Windows.WindowStartupLocation.CenterOwner;
                        waitDlg.ShowDialogIfNeeded();
                    }
                }
                else
                {
                    fModified = EntityRelation.AddChildrenExpanded(Proxy, lstSelectedGuids, partitions);
                }

                #endregion Category : Partition
            }
            return fModified;
        }

        /// <summary>
        /// IsCategoryPopulated
        /// </summary>
        /// <param name="categoryGuid">The category guid.</param>
        /// <returns>
        /// True if the category is populated, otherwise false.
        /// </returns>
        protected bool IsCategoryPopulated(Guid categoryGuid)
        {
            CategoryDrillDownTreeNode catDrillDownTreeNode;
            // False both for unknown guids and for registered categories that have not been
            // expanded yet.
            return m_categories.TryGetValue(categoryGuid, out catDrillDownTreeNode)
                   && catDrillDownTreeNode.IsCategoryPopulated;
        }

        /// <summary>
        /// Populates the actions.
        /// </summary>
        /// <param name="o">
        /// The guid of the category object.
        /// </param>
        protected virtual void PopulateActions(object o)
        {
            // Runs on a thread-pool thread with the category guid as its state.
            List<Guid> entities = new List<Guid>();
            IDictionary<IBOEntity, IList<IActionEventInfo>> actions = new Dictionary<IBOEntity, IList<IActionEventInfo>>();

            if (CurrentEntity != null)
            {
                entities.Add(CurrentEntity.EntityGuid);
            }

            // For an access point group, only children whose access point type matches the group
            // kind contribute actions. That means doors for AccessPointGroup, areas for
            // AreaAccessPointGroup and credential devices for DoorAccessPointGroup. Example: an
            // AreaAccessPointGroup with a door child and an area child adds only the area.
            var accessPointGroup = CurrentEntity as IBOAccessPointGroup;
            if (accessPointGroup != null)
            {
                foreach (Guid childGuid in accessPointGroup.Children)
                {
                    var accessPoint = Workspace.Proxy.EntityManager.GetEntity<IBOAccessPoint>(childGuid);
                    if (accessPoint != null)
                    {
                        if ((accessPointGroup.Type == EntityType.AccessPointGroup && accessPoint.AccessPointType ==
                            AccessPointType.Door)
                            || (accessPointGroup.Type == EntityType.AreaAccessPointGroup && accessPoint.AccessPointType ==
                                AccessPointType.Area)
                            || accessPointGroup.Type == EntityType.DoorAccessPointGroup && accessPoint.AccessPointType == AccessPointType.CredentialDevice)
                        {
                            entities.Add(accessPoint.EntityGuid);
                        }
                    }
                }
            }

            // Event-to-action data is fetched in one batch for all collected entities before they
            // are read one by one.
            PrefetchHelper.PrefetchEntitiesStandard(
                Proxy,
                entities,
                ValidFlags.Event2Actions);

            foreach (Guid entGuid in entities)
            {
                IBOEntity entity = Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entGuid);
                if (entity != null)
                {
                    Collection<IActionEventInfo> action;
                    // An entity for which GetEvent2Action returns false adds no entry to the
                    // dictionary.
                    if (entity.GetEvent2Action(out action))
                    {
                        actions.Add(entity, new List<IActionEventInfo>(action));
                    }
                }
            }

            InsertInTree(actions, (Guid)o);
        }

        /// <summary>
        /// Populates the external system.
        /// </summary>
        /// <param name="o">
        /// The guid of the category object.
        /// </param>
        protected virtual void PopulateExternalSystem(object o)
        {
            List<Guid> entities = new List<Guid>();
            // Only a non-empty master role is listed; with none, an empty list is passed on.
            if (CurrentEntity.Owners.MasterRole != Guid.Empty)
            {
                entities.Add(CurrentEntity.Owners.MasterRole);
            }

            InsertInTree(entities, (Guid)o);
        }

        /// <summary>
        /// Populates the category.
        /// </summary>
        /// <param name="o">
        /// The guid of the category object.
        /// </param>
        protected virtual void PopulatePartition(object o)
        {
            // Passes the entity's partition list as it is; InsertInTree copies it once its
            // dispatched work runs.
            List<Guid> partitions = CurrentEntity.Partitions;
            InsertInTree(partitions, (Guid)o);
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="eType"> The entity type in the category.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(
            String sNodeText,
            EntityType eType,
            WaitCallback threadProc)
        {
            // The overloads funnel into the EntityTypeData form with a filter set. Without filters
            // the set is null, and the category then cannot insert children.
            return RegisterCategory(sNodeText, new EntityTypeData(eType), threadProc);
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="eType"> The entity type in the category.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(
            String sNodeText,
            EntityTypeData eType,
            WaitCallback threadProc)
        {
            return RegisterCategory(sNodeText, eType, threadProc, (EntityTypeDataFilterSet)null);
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="eType"> The entity type in the category.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <param name="arrEntityFilter">The filters you need to specify.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(
            String sNodeText,
            EntityType eType,
            WaitCallback threadProc,
            params EntityType[] arrEntityFilter)
        {
            return RegisterCategory(sNodeText, new EntityTypeData(eType), threadProc, arrEntityFilter);
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="eType"> The entity type in the category.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <param name="arrEntityFilter">The filters you need to specify.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(
            String sNodeText,
            EntityTypeData eType,
            WaitCallback threadProc,
            params EntityType[] arrEntityFilter)
        {
            // A null params array gives no filter set; an array of types becomes the set.
            return RegisterCategory(sNodeText, eType, threadProc,
                                    arrEntityFilter == null ? null : new EntityTypeDataFilterSet(arrEntityFilter));
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="eType"> The entity type in the category.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <param name="set">The filter you need to specify.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(String sNodeText, EntityTypeData eType, WaitCallback threadProc,
            EntityTypeDataFilterSet set)
        {
            Guid guidRes = Guid.Empty;

            // Hidden entity types, and the partition type on systems without multiple partitions,
            // register nothing and return Guid.Empty. The caller's category field then holds that
            // value.
            if (!Proxy.SecurityManager.IsEntityTypeDisplayed(eType.Type)
                || (eType.Type == EntityType.Partition && !this.HasMultiplePartitions))
            {
                return Guid.Empty;
            }

            lock (m_oSyncLock)
            {
                if (!m_fDisposed)
                {
                    // Insertion is allowed only when a non-empty filter set was given.
                    CategoryDrillDownTreeNode catDrillDownTreeNode = new CategoryDrillDownTreeNode(
                        sNodeText,
                        eType,
                        set != null && set.EntityTypes.Count > 0,
                        eType.GetSmallImageSource(Proxy))
                    {
                        ThreadProc = threadProc
                    };

                    guidRes = catDrillDownTreeNode.Category;
                    // Dictionary.Add throws on a repeated key, which is why GetCategoryNodes
                    // clears the table before registering again.
                    m_categories.Add(catDrillDownTreeNode.Category, catDrillDownTreeNode);

                    // Add empty node
                    catDrillDownTreeNode.Items.Add(new LoadingDrillDownTreeNode());

                    // Only a supplied set replaces the node's type filter; otherwise the node
                    // keeps the filter it was built with.
                    if (set != null)
                    {
                        catDrillDownTreeNode.EntityTypeFilter.Clear();
                        catDrillDownTreeNode.EntityTypeFilter.IntersectWith(set);
                    }
                }
            }
            return guidRes;
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <param name="image">The image.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(String sNodeText, SmallImage image, WaitCallback threadProc)
        {
            // Image-based categories do not allow insertion by default.
            return RegisterCategory(sNodeText, image, threadProc, false);
        }

        /// <summary>
        /// Registers a category.
        /// </summary>
        /// <param name="sNodeText">The text displayed on the category node.</param>
        /// <param name="threadProc">The thread proc which will populate the child of the category.</param>
        /// <param name="image">The image.</param>
        /// <param name="canInsertChildren">bool True to enable insert.</param>
        /// <returns>
        /// The category guid.
        /// </returns>
        protected Guid RegisterCategory(String sNodeText, SmallImage image, WaitCallback threadProc,
            bool canInsertChildren)
        {
            Guid guidRes = Guid.Empty;
            lock (m_oSyncLock)
            {
                if (!m_fDisposed)
                {
                    // Unlike the type-based overload, this one makes no security or partition
                    // check, and the caller decides whether children can be inserted.
                    CategoryDrillDownTreeNode catDrillDownTreeNode = new CategoryDrillDownTreeNode(
                        sNodeText,
                        image,
                        canInsertChildren)
                    {
                        ThreadProc = threadProc
                    };

                    guidRes = catDrillDownTreeNode.Category;
                    m_categories.Add(catDrillDownTreeNode.Category, catDrillDownTreeNode);

                    // Add empty node
                    catDrillDownTreeNode.Items.Add(new LoadingDrillDownTreeNode());
                }
            }
            return guidRes;
        }

        /// <summary>
        /// Registers custom categories.
        /// </summary>
        protected virtual void RegisterCustomCategoryNodes()
        { }

        /// <summary>
        /// Registers static categories.
        /// </summary>
        protected virtual void RegisterStaticCategoryNodes()
        {
            // Add action nodes if supported
            if (GlobalTypes.SupportActionsEntityTypes.Contains(CurrentEntity.Type))
            {
                // Each registration stores its category guid in a field that Insert, Remove,
                // AddExcludedItem and the other checks compare against.
                m_guidActionsCategory = RegisterCategory(TLanguage.GetString(358)/*Actions*/, SmallImage.Action, PopulateActions, true);
            }

            // The external system category lists the master role recorded in the entity's owners.
            if (CurrentEntity.IsImportedFromExternalSystem)
            {
                m_guidRoleCategory = RegisterCategory(TLanguage.GetString(1495)/*ExternalSystem*/, EntityType.Role, PopulateExternalSystem);
            }

            EntityTypeDefinition entityDefinition = GlobalTypes.GetEntityDefinition(this.CurrentEntity.Type);
            // Partitions are shown only for securable types, and never when the entity is the
            // system or root partition itself.
            if (entityDefinition.IsSecurable
                && CurrentEntity.EntityGuid != Guids.SystemPartition
                && CurrentEntity.EntityGuid != Guids.RootPartition)
            {
                m_guidPartitionCategory = RegisterCategory(TLanguage.GetString(633) /*Partition*/,
                                                EntityType.Partition,
                                                PopulatePartition,
                                                EntityType.Partition,
                                                EntityType.Partition);
            }
        }

        /// <summary>
        /// Removes the specific.
        /// </summary>
        /// <param name="entityDrillDownTreeNode">The entity drill down tree node</param>
        /// <returns>
        /// True if modification.
        /// </returns>
        protected virtual bool RemoveSpecific(EntityDrillDownTreeNode entityDrillDownTreeNode)
        {
            // Mirrors InsertSpecific for one partition node. The entity is put into edit, the
            // partition must be cached, and the configuration service must allow the removal, with
            // false marking a removal.
            if (CurrentEntity == null)
            {
                return false;
            }

            BeginEdit(CurrentEntity);

            bool fModified = false;

            CategoryDrillDownTreeNode catDrillDownTreeNode = entityDrillDownTreeNode.Parent as CategoryDrillDownTreeNode;
            if (catDrillDownTreeNode != null)
            {
                if (catDrillDownTreeNode.Category.Equals(m_guidPartitionCategory))
                {
                    #region Category : Partition

                    List<Guid> areas;
                    List<Guid> roles;
                    List<IBOPartition> partitions;

                    partitions = new List<IBOPartition>();

                    IBOPartition partition = Proxy.EntityManager.GetEntity<IBOPartition>(entityDrillDownTreeNode.EntityGuid);
                    if (partition != null)
                    {
                        IConfigurationService configurationService = Workspace.Services.Get<IConfigurationService>();

                        if (configurationService != null)
                        {
                            if (configurationService.CanAlterEntitiesInPartition(
                                                Workspace.Proxy.CurrentUserGuid,
                                                 new List<IBOEntity> { CurrentEntity },
                                                 partition,
                                                 false))
                            {
                                partitions.Add(partition);
                            }
                        }
                    }

                    if (partitions.Count == 0)
                    {
                        return false;
                    }

                    // Have the list of partition selected, we know need to update
                    // the lists of guids
                    HashSet<Guid> lstSelectedGuids = new HashSet<Guid>();
                    areas = new List<Guid>();
                    roles = new List<Guid>();
                    // Any area or role may carry the removal down to its children, so the user is
                    // asked. Cancel aborts, and No affects only the current entity.
                    if (CurrentEntity is IBOArea)
                    {
                        areas.Add(CurrentEntity.EntityGuid);
                    }
                    else if (this.CurrentEntity is IBORole)
                    {
                        roles.Add(CurrentEntity.EntityGuid);
                    }

                    bool fContinueProcess = false;
                    EmoWaitingDlg waitDlg = null;
                    if (areas.Count > 0
                        || roles.Count > 0)
                    {
                        EmoMessageBoxResult messageBoxResult
                            = EmoMessageBox.Show(
                                TLanguage.GetString(9203),
                                String.Empty,
                                TLanguage.GetString(9204),
                                TLanguage.GetString(1967), //Yes
                                TLanguage.GetString(9205),
                                EmoMessageBoxImage.Warning);

                        if (messageBoxResult.Input == EmoMessageBoxInput.Cancel)
                        {
                            return false;
                        }
                        if (messageBoxResult.Input == EmoMessageBoxInput.Yes)
                        {
                            // Expand children access
                            TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
                            fContinueProcess = true;

                            waitDlg = new EmoWaitingDlg(TLanguage.GetString(9327)); // Please wait a moment
                            // Yes expands the children for removal in the background and adds the
                            // current entity to that HashSet, so it appears only once. It then
                            // removes the partition from all of them and stops the waiting dialog
                            // on the UI scheduler.
                            Task<HashSet<Guid>> expandChildrenTask = Task<HashSet<Guid>>.Factory.StartNew(() => EntityRelation.ExpandChildrenForRemoving(Proxy, areas, roles));
                            expandChildrenTask.ContinueWith(x =>
                                {
                                    expandChildrenTask.Result.Add(this.CurrentEntity.EntityGuid);
                                    var insertTask = Task.Factory.StartNew(() => EntityRelation.RemoveChildrenExpanded(Proxy, expandChildrenTask.Result, partitions));
                                    insertTask.ContinueWith(y => { fModified = true; waitDlg.IsWaiting = false; waitDlg.WaitingMessages.Clear(); }, uiScheduler);
                                });
                        }
                        else if (messageBoxResult.Input == EmoMessageBoxInput.No)
                        {
                            lstSelectedGuids.Add(CurrentEntity.EntityGuid);
                        }
                    }
                    else
                    {
                        lstSelectedGuids.Add(CurrentEntity.EntityGuid);
                    }
                    // Propagation waits behind the modal waiting dialog; the other paths remove
                    // synchronously and return that result.
                    if (fContinueProcess)
                    {
                        if (waitDlg != null)
                        {
                            waitDlg.Owner = Workspace.ActiveMonitor.Window;
                            waitDlg.WindowStartupLocation =
                            System.Windows.WindowStartupLocation.CenterOwner;
                            waitDlg.ShowDialogIfNeeded();
                        }
                    }
                    else
                    {
                        fModified = EntityRelation.RemoveChildrenExpanded(Proxy, lstSelectedGuids, partitions);
                    }

                    #endregion Category : Partition
                }
            }
            return fModified;
        }

        /// <summary>
        /// Renames a category
        /// </summary>
        /// <param name="categoryGuid">The category GUID.</param>
        /// <param name="text">The text.</param>
        protected void RenameCategory(Guid categoryGuid, string text)
        {
            CategoryDrillDownTreeNode categoryNode;
            // Unknown category guids are ignored.
            if (this.m_categories.TryGetValue(categoryGuid, out categoryNode))
            {
                categoryNode.Text = text;
            }
        }

        /// <summary>
        /// Retrieves the allowed partitions.
        /// </summary>
        /// <returns>
        /// An IList of Guid. Guid array for the partition candidates.
        /// </returns>
        protected virtual IList<Guid> RetrieveAllowedPartitions()
        {
            IList<Guid> arrPartitions = new List<Guid>();
            // Without a workspace the list stays empty, and BeforeInsertQueryLaunched then hides
            // every partition from a non-administrator.
            if (Workspace != null)
            {
                Privilege eRequiredPrivilege = Privilege.None;
                // Takes the privilege from the first Create-level access attribute of the entity
                // type; with none, Privilege.None is passed on.
                foreach (EntityTypeAccessAttribute attribute in CurrentEntity.Type.GetFieldAttributes<EntityTypeAccessAttribute>())
                {
                    if (attribute.AccessLevel == EntityAccessLevel.Create)
                    {
                        eRequiredPrivilege = PrivilegeExtensions.FromId(attribute.RequiredPrivilege);
                        break;
                    }
                }

                arrPartitions = GetAllowedPartitions(eRequiredPrivilege);
            }
            return arrPartitions;
        }

        /// <summary>
        /// Gets the partitions in which the user has the required privilege.
        /// </summary>
        /// <param name="requiredPrivilege">The required privilege.</param>
        /// <returns>The allowed partitions.</returns>
        protected IList<Guid> GetAllowedPartitions(Privilege requiredPrivilege)
        {
            IList<Guid> arrPartitions = new List<Guid>();

            // Without a required privilege no lookup is made and the list stays empty. A null result
            // from the privilege lookup is treated the same way.
            if (requiredPrivilege != Privilege.None)
            {
                ICollection<Guid> allowedPartitions;
                this.Workspace.Privileges.GetPartitionsWithPrivilege(requiredPrivilege, out allowedPartitions);

                if (allowedPartitions != null)
                {
                    arrPartitions = allowedPartitions.ToList();
                }
            }

            return arrPartitions;
        }
        #endregion Non Public Methods

        private void UpdateHasMultiplePartitions()
        {
            // Without a loaded system configuration, the previous value is kept.
            if (this.Proxy.EntityManager.SystemConfiguration == null)
            {
                return;
            }

            // True only when at least one root partition exists and the feature with this fixed id
            // is available. RegisterCategory uses the result to decide whether a partition
            // category is shown.
            this.HasMultiplePartitions = this.Proxy.EntityManager.SystemConfiguration.RootPartitions.Count > 0 &&
                                         FeatureAvailabilityManager.Instance.IsAvailable(new string[] { "9260e773-4d06-4778-99e6-a638b2e4e6e1" });
        }
    }
}
