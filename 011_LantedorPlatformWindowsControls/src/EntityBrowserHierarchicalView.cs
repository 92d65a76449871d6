using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Threading;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Define = Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Basic absract hierarchical controller.
    /// </summary>
    public abstract class EntityBrowserHierarchicalView : EntityBrowserProvider
    {
        private int m_refreshingCount;
        private static readonly object m_object = new object();

        /// <summary>
        /// The root items of this hierarchical controller
        /// which are the top level of the controller that can't have any parents.
        /// The child are considered by this controller when an item is validated. Since it needs to transit from child to root
        /// to re-validate the hierarchy.
        /// </summary>
        protected internal List<BrowserItem> Roots
        {
            get;
            set;
        }

        /// <summary>
        /// Use to identify the maximum root to expand this limitation is to prevent to suffer from lag when there is too many raised event and too much element are made visible.
        /// This value can be change at runtime because it is used at each startup. Value is view preset in the Management Client and a value of 0 means there is no limit.
        /// </summary>
        private static int MaxRootsToExpand
        {
            get;
            set;
        } = 5;

        static EntityBrowserHierarchicalView()
        {
            var appConfig = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (appConfig != null)
            {
                MaxRootsToExpand = appConfig.Presentation.MaxRootsToExpand;
            }
        }

        /// <summary>
        /// USe for fast lookup based on GUID.
        /// </summary>
        protected readonly Dictionary<Guid, IList<BrowserItem>> m_dicItems = new Dictionary<Guid, IList<BrowserItem>>();
        /// <summary>
        /// Use for sorted result.
        /// </summary>
        protected readonly ObservableCollection<BrowserItem> m_items = new ObservableCollection<BrowserItem>();

        private int m_queryId = -1;
        private int m_logicalIdQueryId = -1;

        /// <summary>
        /// The constructor
        /// </summary>
        public EntityBrowserHierarchicalView()
        {
            m_view = CollectionViewSource.GetDefaultView(m_items) as ListCollectionView;
        }

        /// <summary>
        /// Method to be overrided for disposing managed resources
        /// </summary>
        /// <param name="disposing">disposing indicator</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            UnsubscribeProxy();
        }

        /// <summary>
        /// Called when a query is completed, to be filled on derived classes
        /// </summary>
        /// <param name="lst">List of guids resulting from a query</param>
        protected virtual void OnQueryCompleted(IList<Guid> lst)
        {
            ClearItems();

            // Add the new items
            foreach (Guid guid in lst)
            {
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                if (entity != null)
                {
                    BrowserItem item = CreateBrowserItem(entity);
                    if (item != null)
                    {
                        AddItem(item);
                    }
                }
            }

            StopRefresh();
        }

        /// <summary>
        /// Delegate that is called when an EntityQueryCompleted event is raised.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs e)
        {
            if (e.UniqueId == -1 || (Interlocked.CompareExchange(ref m_queryId, -1, e.UniqueId) != e.UniqueId && Interlocked.CompareExchange(ref m_logicalIdQueryId, -1, e.UniqueId) != e.UniqueId))
            {
                return;
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<IList<Guid>>(InsertEntities), e.Result);
        }

        /// <summary>
        /// This is the sink of any addition to the browser tree.
        /// </summary>
        /// <param name="item">Browser Item</param>
        public override void AddItem(BrowserItem item)
        {
            if (ExcludedEntities != null && ExcludedEntities.Contains(item.Guid))
            {
                return;
            }
            if (!CanAddItem(item))
            {
                return;
            }

            if (FeatureAvailabilityManager.Instance.IsAvailable(item.Entity.Type))
            {
                if (!m_dicItems.TryGetValue(item.Guid, out IList<BrowserItem> lst))
                {
                    lst = new List<BrowserItem>();
                    m_dicItems.Add(item.Guid, lst);
                }

                lst.Add(item);

                m_items.Add(item);
                OnItemsAdded(new List<BrowserItem>() { item });
            }
        }

        /// <summary>
        /// Begin ensurinkg the item specified is visible in the view.
        /// </summary>
        /// <param name="id">The entity GUID to ensure is visible</param>
        /// <param name="specificPartition">A specific partition</param>
        /// <param name="callback">callback method</param>
        /// <param name="state">Some state</param>
        /// <returns>an async result</returns>
        public override IAsyncResult BeginEnsureVisible(Guid id, Guid specificPartition, AsyncCallback callback, object state)
        {
            var ar = new EnsureVisibleAsyncResult(callback, state);

            var actions = new List<IEnumerator<IContinuation>>();
            List<BrowserItem> items = null;
            ar.Index = -1;

            if (Presenter != null)
            {
                if (!Presenter.IsFiltered)
                {
                    InsertEntityHierarchy(id);
                    if (TryGetValue(id, out IList<BrowserItem> entityItems))
                    {
                        items = new List<BrowserItem>(entityItems);

                        if (specificPartition != Guid.Empty && items.Any(item => item.SpecificPartition == specificPartition))
                        {
                            items = items.Where(item => item.SpecificPartition == specificPartition).ToList();
                        }
                        foreach (var item in items)
                        {
                            if (item != null)
                            {
                                //we need to expand beginning with the base root <-> parent topBrowserItem
                                //and expand last the direct item
                                BrowserItem currentItem = item.Parent;
                                Guid guid = item.Guid;
                                while (currentItem != null)
                                {
                                    // Expand the new relevant branch
                                    actions.Add(currentItem.CompleteExpandAsync(new List<Guid> { guid }));
                                    guid = currentItem.Guid;
                                    currentItem = currentItem.Parent;
                                }
                            }
                        }
                    }
                }
            }

            Task.Factory.StartNew(() =>
            {
                Callflow.ExecuteNow(Callflow.JoinCallflow(actions.ToArray()));
                if (items != null)
                {
                    if (items.Count > 0)
                    {
                        ar.Index = m_view.IndexOf(items[0]);
                    }
                }

                ar.Complete(null);
            });

            return ar;
        }

        /// <summary>
        /// Cancel all ongoing refresh
        /// </summary>
        public override void Cancel()
        {
            // Set both ids to non valid id.
            if (Interlocked.Exchange(ref m_queryId, -1) != -1)
            {
                StopRefresh();
            }
            if (Interlocked.Exchange(ref m_logicalIdQueryId, -1) != -1)
            {
                StopRefresh();
            }
        }

        /// <summary>
        /// Check all items in controller
        /// </summary>
        public override void CheckAll()
        {
            if (Roots != null)
            {
                foreach (var root in Roots)
                {
                    root.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Clear all items from the controller.
        /// </summary>
        public override void ClearItems()
        {
            m_dicItems.Clear();
            m_items.Clear();
        }

        /// <summary>
        /// Check if the item contain within this controller.
        /// </summary>
        /// <param name="id">Unique guid.</param>
        /// <returns>true is exist</returns>
        public override bool Contains(Guid id)
        {
            return m_dicItems.ContainsKey(id);
        }

        /// <summary>
        /// Expand specific entity type. For example, when camera type of the entity template is defined, we need to insert typeof(camera) since an other module can create their custom camera entity type.
        /// </summary>
        /// <param name="entityTypes"></param>
        /// <returns></returns>
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            IEntityTypeCollection entityTypesCopy = new EntityTypeCollection(entityTypes);
            if (entityTypesCopy.Contains(EntityType.CameraUnit))
            {
                entityTypesCopy.AddRange(EntityBrowser.SupportCamerasEntityTypes);
            }

            if (entityTypesCopy.Contains(EntityType.AccessPoint))
            {
                entityTypesCopy.Remove(EntityType.AccessPoint);
                entityTypesCopy.Add(EntityType.AccessPoint, new byte[] { (byte)Define.RoleTypes.SmartCardRole });//micro workaround for query facility.
            }
            return entityTypesCopy;
        }

        /// <summary>
        /// Push all subsystems guid that are checked.
        /// </summary>
        public List<Guid> GetCheckedSubSystems()
        {
            var lst = new List<Guid>();
            if (Roots != null)
            {
                foreach (var root in Roots)
                {
                    foreach (var child in root.Children)
                    {
                        if (child.IsChecked || child.IsPartialChecked)
                        {
                            if (child.Entity is IBOArea area && area.IsFederatedDirectory)
                            {
                                lst.Add(area.EntityGuid);
                            }
                        }
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Initialize a controller before using it.
        /// </summary>
        /// <param name="workspace">Workspace instance</param>
        /// <param name="presenter">Presenter instance</param>
        public override void Initialize(IWorkspace workspace, EntityBrowserPresenter presenter)
        {
            base.Initialize(workspace, presenter);
            m_view.Filter = presenter.FilterEntity;
            SubscribeProxy();
        }

        /// <summary>
        /// Ask to a dataset to refresh the whole collection, asynchronous call.
        /// </summary>
        /// <param name="filter">filter to apply into this context</param>
        /// <param name="callback">callback method to signal when refreshing is done</param>
        /// <param name="state">some user state returned to the callback</param>
        /// <returns>InArgsAsyncResult</returns>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            var ar = new AsyncResult(callback, state);
            bool asyncExpanding = false;

            IsFiltered = filter?.IsValid ?? false;
            if (IsFiltered)
            {
                UpdateShowLogicalId();
                QueryUsingFilter(filter);
            }
            else
            {
                StartRefresh();

                Roots = CreateRootItems();
                if (Roots != null)
                {
                    asyncExpanding = Roots.Count > 0 && Roots.Count <= MaxRootsToExpand;
                    int expandedCount = 0;
                    int expandingCount = 0;
                    foreach (var root in Roots)
                    {
                        var item = root;
                        item.IsVirtual = true;
                        AddItem(item);

                        if (asyncExpanding)
                        {
                            ++expandingCount;
                            Callflow.BeginExecuteNow(item.ExpandAsync(),
                                result =>
                                {
                                    Action onExpanded = () =>
                                    {
                                        if (++expandedCount == expandingCount)
                                        {
                                            StopRefresh();
                                            ar.Complete(null);
                                        }
                                    };
                                    if (Dispatcher.CheckAccess())
                                    {
                                        onExpanded();
                                        return;
                                    }
                                    Dispatcher.BeginInvoke(onExpanded);
                                });
                        }
                    }
                }

                if (!asyncExpanding)
                {
                    StopRefresh();
                }

            }

            if (!asyncExpanding)
            {
                ar.Complete(null);
            }
            return ar;
        }

        /// <summary>
        /// Refresh the content of the view
        /// </summary>
        public override void RefreshView()
        {
            m_view.Refresh();
            var lst = new List<BrowserItem>(from BrowserItem item in m_view
                                            select item);
            foreach (var item in lst)
            {
                item.Update();
            }
        }

        /// <summary>
        /// Remove item from this controller.
        /// </summary>
        /// <param name="item">Item to remove</param>
        public override void RemoveItem(BrowserItem item)
        {
            if (m_dicItems.TryGetValue(item.Guid, out IList<BrowserItem> dicLst))
            {
                dicLst.Remove(item);
                if (dicLst.Count == 0)
                {
                    m_dicItems.Remove(item.Guid);
                }
            }

            m_items.Remove(item);
        }

        /// <summary>
        /// Set the checked items in this controller.
        /// </summary>
        /// <param name="checkedItems">The checked items.</param>
        /// <param name="uncheckedItems">The uncheckedItems.</param>
        public override IEnumerator<IContinuation> SetCheckedItemsAsync(IEnumerable<Guid> checkedItems, IEnumerable<Guid> uncheckedItems)
        {
            var actions = new List<IEnumerator<IContinuation>>();

            var lst = new List<Guid>();
            if (checkedItems != null)
            {
                lst.AddRange(checkedItems);
            }
            if (uncheckedItems != null)
            {
                lst.AddRange(uncheckedItems);
            }
            var hashChildren = new HashSet<Guid>(lst);

            yield return DispatcherContinuation.Switch(Dispatcher);

            // Insert the item into the controller and expand the branch.
            if (!IsFiltered)
            {
                foreach (var nodGuid in hashChildren)
                {
                    InsertEntityHierarchy(nodGuid);
                    ExpandEntityHierarchy(nodGuid, actions);
                }
            }

            int i = 0;
            while (i < actions.Count)
            {
                var callflow = Callflow.CreateContinuation(actions[i], true);
                yield return callflow;
                callflow.EndContinuation();
                i++;
            }

            yield return new CallFlowReturn(true);
        }

        /// <summary>
        /// Try get an item.
        /// </summary>
        /// <param name="id">GUID of the entity.</param>
        /// <param name="items">The collection of item</param>
        /// <returns>true is the item exist otherwise false.</returns>
        public override bool TryGetValue(Guid id, out IList<BrowserItem> items)
        {
            bool res = false;

            res |= m_dicItems.TryGetValue(id, out items);
            if ((items == null) && id == Guids.SystemConfiguration)
            {
                res |= m_dicItems.TryGetValue(Guids.RootPartition, out items);
            }

            return res;
        }

        /// <summary>
        /// Uncheck all items in controller
        /// </summary>
        public override void UncheckAll()
        {
            if (Roots != null)
            {
                foreach (var root in Roots)
                {
                    root.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Unique items of this controller
        /// </summary>
        public override IEnumerable<BrowserItem> Items
        {
            get
            {
                return m_items;
            }
        }

        /// <summary>
        /// Maximum results
        /// </summary>
        public int MaximumResults
        {
            get
            {
                return 100;
            }
        }

        /// <summary>
        /// Available entity types
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get { return new EntityTypeCollection(); }
        }

        /// <summary>
        /// True if the controller is hierarchical, false otherwise.
        /// </summary>
        public override bool IsHierarchical
        {
            get { return true; }
        }

        /// <summary>
        /// True if this controller supports drag and drop, otherwise false.
        /// </summary>
        public override bool SupportsDragDrop
        {
            get { return true; }
        }

        /// <summary>
        /// Retrieve the list of item by a unique guid
        /// </summary>
        /// <param name="id">Unique guid</param>
        /// <returns>A list of items</returns>
        public override IList<BrowserItem> this[Guid id]
        {
            get
            {
                return m_dicItems[id];
            }
        }

        /// <summary>
        /// Collection view of all children of the EntityBrowser
        /// filtered, ordered and sorted.
        /// </summary>
        public override ICollectionView View => m_view;

        /// <summary>
        /// True if excluding checked items is supported.
        /// </summary>
        public override bool IsExcludedCheckedItemsSupported => true;

        /// <summary>
        /// Create a page query use for query facility.
        /// </summary>
        /// <returns></returns>
        protected virtual EntityPageQuery CreatePageQuery()
        {
            return new EntityPageQuery();
        }

        /// <summary>
        /// Create a new item that correspond to the root item in the tree.
        /// </summary>
        /// <returns>root item that is not drop-able.</returns>
        protected virtual List<BrowserItem> CreateRootItems()
        {
            return null;
        }

        /// <summary>
        /// Performs the query.
        /// </summary>
        /// <param name="query"></param>
        protected virtual void ExecuteQuery(EntityPageQuery query)
        {
            m_queryId = Proxy.EntityManager.BeginEntityQuery(query);

            StartRefresh();
        }

        /// <summary>
        /// Performs the query.
        /// </summary>
        /// <param name="query"></param>
        protected virtual void ExecuteLogicalIdQuery(EntityPageQuery query)
        {
            m_logicalIdQueryId = Proxy.EntityManager.BeginEntityQuery(query);

            StartRefresh();
        }

        /// <summary>
        /// Return the children.
        /// </summary>
        protected virtual List<Guid> GetChildren(IBOEntity entity)
        {
            if (Define.GlobalTypes.HierarchichalEntityTypes.Contains(entity.Type))
            {
                return new List<Guid>(entity.HierarchicalChildren);
            }
            return entity.Children;
        }

        /// <summary>
        /// Return the parents.
        /// </summary>
        protected virtual List<Guid> GetParents(IBOEntity entity)
        {
            return new List<Guid>(entity.HierarchicalParents);
        }

        /// <summary>
        /// Get the root item from the root item enumeration for the given entity.
        /// </summary>
        /// <param name="entityGuid">guid of the specific entity.</param>
        /// <returns></returns>
        protected virtual BrowserItem GetRootItem(Guid entityGuid)
        {
            var roots = CreateRootItems();
            if (roots != null)
            {
                foreach (var root in roots)
                {
                    if (root.Guid == entityGuid || (entityGuid == Guids.SystemConfiguration && root.Guid == Guids.RootPartition))
                    {
                        return root;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get new browser tree item hierachy structure from an entity guid and it's parent.
        /// </summary>
        /// <param name="guid">Entity guid.</param>
        protected virtual void InsertEntityHierarchy(Guid guid)
        {
            var insertedItems = new Stack<BrowserItem>();
            InsertEntityHierarchyInternal(guid, insertedItems);

            while (insertedItems.Count > 0)
            {
                var insertedItem = insertedItems.Pop();

                if (insertedItem.Guid != guid)
                {
                    if (insertedItem.Children.Count == 0)
                    {
                        if (!IsFiltered || !EntityBrowserPresenter.IsUnderSearchResult(insertedItem))
                        {
                            var parent = insertedItem.Parent;
                            if (parent != null)
                            {
                                // Remove child from parent
                                parent.RemoveChild(insertedItem);
                            }
                            RemoveItem(insertedItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get new browser tree item hierachy structure from an entity guid and it's parent.
        /// </summary>
        /// <param name="guid">Entity guid.</param>
        List<BrowserItem> InsertEntityHierarchyInternal(Guid guid, Stack<BrowserItem> insertedEntities)
        {
            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
            //If we can't insert the entity we should abort.
            if (entity != null)
            {
                if (CanInsertEntity(entity))
                {
                    List<Guid> parents = GetParents(entity);

                    if (parents == null)
                    {
                        parents = new List<Guid>();
                    }

                    if (parents.Count == 0)
                    {
                        if (!Guids.IsDefaultSystemGuid(guid))
                        {
                            // Orphaned object
                            // Orphaned object must go under <Access control configuration> instead of under <Default System>.
                            parents.Add(Guids.SystemConfiguration);
                        }
                    }

                    int parentIndex = parents.IndexOf(guid);
                    if (parentIndex != -1)
                    {
                        return null;
                    }

                    List<BrowserItem> expandedItems = new List<BrowserItem>();
                    if (parents.Count > 0)
                    {
                        foreach (Guid parentGuid in parents)
                        {
                            Guid myParentGuid = parentGuid;

                            IBOEntity parent = Proxy.EntityManager.GetEntity<IBOEntity>(myParentGuid);
                            if (parent != null)
                            {
                                if (parent.Type == EntityType.Area && !EntityTypes.Contains(EntityType.Area))
                                {
                                    continue;
                                }
                                if (parent.Type == EntityType.AccessPoint)
                                {
                                    if (parent is IBOAccessPoint apTmp)
                                    {
                                        myParentGuid = apTmp.GetParentAPG();
                                    }
                                }

                                List<BrowserItem> itm = InsertEntityHierarchyInternal(myParentGuid, insertedEntities);
                                if (itm != null)
                                {
                                    expandedItems.AddRange(itm);
                                }
                            }
                        }
                    }
                    if (expandedItems.Count == 0)
                    {
                        BrowserItem result = null;

                        if (TryGetValue(entity.EntityGuid, out IList<BrowserItem> dicLst))
                        {
                            foreach (var item in dicLst)
                            {
                                if (item.Parent == null)
                                {
                                    result = item;
                                }
                            }
                        }

                        if (result == null)
                        {
                            result = GetRootItem(entity.EntityGuid);
                        }

                        if (result == null)
                        {
                            return null;
                        }

                        if (Roots == null)
                        {
                            Roots = new List<BrowserItem>();
                        }

                        //Check if the root has already been added.
                        bool rootObjectIsAlreadyInList = false;
                        foreach (var root in Roots)
                        {
                            if (root.Guid == result.Guid && root.Type == result.Type)
                            {
                                rootObjectIsAlreadyInList = true;
                            }
                        }

                        if (!rootObjectIsAlreadyInList)
                        {
                            Roots.Add(result);
                            AddItem(result);
                        }

                        return new List<BrowserItem>() { result };
                    }

                    List<BrowserItem> children = new List<BrowserItem>();

                    // N.B.: Although it can happen that the ExpandedItems has multiple parents (primary + specific partition for instance)
                    // we always insert child in all expanded items.

                    foreach (BrowserItem parent in expandedItems)
                    {
                        //Case: Parent is has a specific partition that does not match to entity specific partition
                        //Remove all empty items and replace by removing the specific partition.
                        if (parent.SpecificPartition != Guid.Empty && !parent.IsPartition && !entity.Partitions.Contains(parent.SpecificPartition))
                        {
                            parent.RemoveChild(BrowserItem.Empty);
                            continue;
                        }

                        // Expand it's parent
                        bool found = false;
                        foreach (BrowserItem child in parent.Children)
                        {
                            if (child.Entity != null && child.Entity.EntityGuid == entity.EntityGuid)
                            {
                                found = true;
                                parent.IsVirtual = false;
                                parent.BeginExpand();
                                children.Add(child);
                                insertedEntities.Push(child);   // Remember we have inserted this one for cleanup
                            }
                        }
                        if (!found)
                        {
                            BrowserItem result = CreateBrowserItem(entity);
                            parent.RemoveChild(BrowserItem.Empty);
                            parent.AddChild(result);
                            parent.IsVirtual = false;
                            parent.BeginExpand();
                            children.Add(result);
                            insertedEntities.Push(result);   // Remember we have inserted this one for cleanup
                        }
                    }
                    return children;
                }
            }
            return null;
        }

        /// <summary>
        /// Add items to model and updates view.
        /// </summary>
        /// <param name="items"></param>
        protected override void InsertItems(IEnumerable<KeyValuePair<Guid, Guid>> items)
        {
            if (Proxy == null || items == null)
            {
                return;
            }

            base.InsertItems(items);

            // Browse all children and add them
            foreach (KeyValuePair<Guid, Guid> pair in items)
            {
                Guid childGuid = pair.Key;
                Guid parentGuid = pair.Value;

                //Casting to the IBOEntity interface
                IBOEntity childEntity = Proxy.EntityManager.GetEntity<IBOEntity>(childGuid);

                //This make sure that we do not cast a null object.
                if (childEntity != null)
                {
                    //TryGetValue will return true if the parent is in the controller.
                    if (TryGetValue(parentGuid, out IList<BrowserItem> parentItems))
                    {
                        foreach (BrowserItem parentItem in parentItems)
                        {
                            //If the browser item is a partition, or that the specific partition is empty or that the specific partition includes the child partitions
                            if (parentItem.IsPartition || (parentItem.SpecificPartition == Guid.Empty) || childEntity.Partitions.Contains(parentItem.SpecificPartition))
                            {
                                //if the browser item does not contain the the child with the specified guid
                                if (!parentItem.Contains(childGuid))
                                {
                                    BrowserItem child = CreateBrowserItem(childEntity);
                                    //Then the Child is added
                                    if (child != null)
                                    {
                                        parentItem.AddChild(child);

                                        //We need to expand the parent BrowserTree node if it needs to.
                                        if (!parentItem.IsExpanded && parentItem.CanExpand)
                                        {
                                            parentItem.BeginExpand();
                                        }
                                    }
                                }
                            }
                        }
                        continue;
                    }

                    // Though we haven't found the parent item, the parent item may be one root node 
                    if (parentGuid == Guids.SystemConfiguration)
                    {
                        BrowserItem rootItem = CreateBrowserItem(childEntity);
                        if (rootItem != null)
                        {
                            AddItem(rootItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Query database using a filter. If a filter is null the EntityTypes are used.
        /// </summary>
        /// <param name="filter">the result's arguments</param>
        protected virtual void QueryUsingFilter(EntityBrowserFilter filter)
        {
            if (filter == null)
            {
                return;
            }

            if (filter.DataSource != null)
            {
                StartRefresh();
                OnQueryCompleted(filter.DataSource);
                return;
            }

            Roots = new List<BrowserItem>();
            EntityPageQuery query = CreatePageQuery();
            query.State.StateMustBeOff(States.Deleted);
            query.ValidFlag = ValidFlags.IsValid | ValidFlags.InSelectionCriteria;

            IList<EntityType> types = GetQueryableEntityTypes(filter.EntityTypes);

            IEntityTypeCollection presenterEntityTypes = Presenter.EntityTypes;
            if (presenterEntityTypes != null)
            {
                foreach (EntityType type in types)
                {
                    if (presenterEntityTypes.Contains(type))
                    {
                        query.EntityTypes.Add(type, presenterEntityTypes[type].ToArray());
                    }
                    else
                    {
                        query.EntityTypes.Add(type, Array.Empty<byte>());
                    }
                }
            }
            else
            {
                query.EntityTypes.AddRange(types);
            }

            if (!string.IsNullOrEmpty(filter.TextFilter))
            {
                query.Name = filter.TextFilter;
            }
            else
            {
                query.Name = null;
            }

            query.NameSearchMode = SearchMode;
            query.DescriptionSearchMode = SearchMode;
            query.ExcludedGuids = ExcludedEntities;

            if (query.EntityTypes.Contains(EntityType.Role))
            {
                foreach (Guid roleGuid in RoleTypes)
                {
                    query.EntityTypes.Add(EntityType.Role, new[] { (byte)Define.RoleGuids.GetExternalSystemType(roleGuid) });
                }
            }

            if (query.EntityTypes.Contains(EntityType.UnknownEntityType))
            {
                foreach (Guid entityTypeGuid in ResolvedCustomEntityTypes)
                {
                    query.CustomTypes.Add(entityTypeGuid);
                }
            }

            if (EntityOwnerTypes != null)
            {
                query.EntityExternalSystemTypes = EntityOwnerTypes;
            }

            ApplyQueryStates(query);

            // Limit result to the first MaximumResults + 1 to detect too many results.
            query.MaxResultsCount = MaximumResults + 1;
            query.TopResult = MaximumResults + 1;
            query.NameOrder = SortingOption.Ascending;

            OnBeforeQueryLaunched(query);
            int previousQueryId = Interlocked.Exchange(ref m_queryId, -1);
            ExecuteQuery(query);

            if (previousQueryId != -1)
            {
                StopRefresh();
            }
            if (Interlocked.Exchange(ref m_logicalIdQueryId, -1) != -1)
            {
                StopRefresh();
            }

            int id;
            if (ShowLogicalId && !string.IsNullOrWhiteSpace(filter.TextFilter) && int.TryParse(filter.TextFilter, out id))
            {
                EntityPageQuery logicalIdQuery = CreatePageQuery();
                logicalIdQuery.State.StateMustBeOff(States.Deleted);
                logicalIdQuery.ValidFlag = ValidFlags.IsValid | ValidFlags.InSelectionCriteria;
                logicalIdQuery.EntityTypes.AddRange(query.EntityTypes);
                logicalIdQuery.Name = null;
                logicalIdQuery.LogicalId = id;
                logicalIdQuery.ExcludedGuids = ExcludedEntities;

                if (EntityOwnerTypes != null)
                {
                    logicalIdQuery.EntityExternalSystemTypes = EntityOwnerTypes;
                }

                ApplyQueryStates(logicalIdQuery);

                // Limit result to the first MaximumResults + 1 to detect too many results.
                logicalIdQuery.MaxResultsCount = MaximumResults + 1;
                logicalIdQuery.TopResult = MaximumResults + 1;
                logicalIdQuery.NameOrder = SortingOption.Ascending;

                OnBeforeQueryLaunched(logicalIdQuery);
                ExecuteLogicalIdQuery(logicalIdQuery);
            }
        }

        /// <summary>
        /// Increment and raised OnRefreshing if necessary. Called when a controller need to refreshing
        /// </summary>
        public void StartRefresh()
        {
            int value = Interlocked.Increment(ref m_refreshingCount);
            if (value == 1)
            {
                OnRefreshing();
            }
        }

        /// <summary>
        /// Decrement and raised OnRefreshed if necessary.
        /// </summary>
        public void StopRefresh()
        {
            int value = Interlocked.Decrement(ref m_refreshingCount);
            if (value == 0)
            {
                OnRefreshed();
            }
        }

        /// <summary>
        /// Subscribe to proxy, overridable to change proxy what class is used.
        /// </summary>
        protected virtual void SubscribeProxy()
        {
            if (Proxy != null && Proxy.EntityManager != null)
            {
                Proxy.EntityManager.EntityQueryCompleted += OnProxyEntityQueryCompleted;
            }
        }

        /// <summary>
        /// Unsubscribe to proxy, overridable to change proxy what class is used.
        /// </summary>
        protected virtual void UnsubscribeProxy()
        {
            if (Proxy != null && Proxy.EntityManager != null)
            {
                Proxy.EntityManager.EntityQueryCompleted -= OnProxyEntityQueryCompleted;
            }
        }

        /// <summary>
        /// Update Entity membership items.
        /// </summary>
        protected void UpdateEntityMembershipItems(IEnumerable<BrowserItem> members)
        {
            foreach (BrowserItem item in members)
            {
                if (item.IsExpanded)
                {
                    if (!IsFiltered || EntityBrowserPresenter.IsUnderSearchResult(item))
                    {
                        item.CompleteExpand();
                    }
                    else
                    {
                        // Specific case: Update an area and is not displayed in the selection criterion, all children should be updated. Filtered should not be used to update item. Most probably using this line will take a lot of time.
                        if (item.Entity.Type == EntityType.Area)
                        {
                            Presenter.Refresh(false, null, null);
                        }
                    }
                }
                else
                {
                    item.Parent?.Update();
                }
            }
        }

        /// <summary>
        /// Update a given item.
        /// </summary>
        /// <param name="entity">IBOEntity instance</param>
        /// <param name="update">update information.</param>
        /// <returns></returns>
        protected override bool UpdateItem(IBOEntity entity, EntityUpdateInfo update)
        {
            bool updated = base.UpdateItem(entity, update);

            if (TryGetValue(entity.EntityGuid, out IList<BrowserItem> members))
            {
                members = new List<BrowserItem>(members);

                if (update.ValidFlags.HasFlag(ValidFlags.Invalid) && !update.ValidFlags.HasFlag(ValidFlags.InSelectionCriteria))
                {
                    return updated;
                }

                if (update.ValidFlags.HasFlag(ValidFlags.InSelectionCriteria))
                {
                    if (!(this is EntityBrowserRoleView))
                    {
                        UpdateEntityMembershipItems(members);
                    }
                    return updated;
                }
            }

            return updated;
        }

        /// <summary>
        /// Prefetch and update the database in the browset tree,
        /// </summary>
        /// <param name="lst">List that guid returned from</param>
        internal virtual void InsertEntities(IList<Guid> lst)
        {
            // Local copy of list to make sure it doesn't change while we are browsing it
            lst = new List<Guid>(lst);

            // Prefetch item before loading.
            var prefetch = PrefetchEntities(lst);

            var tooManyResults = false;

            lock (m_object)
            {
                var roots = CreateRootItems();
                if (roots != null)
                {
                    // Do not filter result if the prefetch has been skipped because we already may have all the items in the controller.
                    if (IsFiltered & prefetch)
                    {
                        // Drop the extra result when there are too many
                        if (lst.Count > MaximumResults)
                        {
                            lst.RemoveAt(MaximumResults);
                            tooManyResults = true;
                        }

                        var searchResult = new List<BrowserItem>();
                        // Insert new hierarchy
                        foreach (Guid guid in lst)
                        {
                            InsertEntityHierarchy(guid);
                            if (Contains(guid))
                            {
                                foreach (var currentItem in this[guid])
                                {
                                    currentItem.IsSearchResult = true;
                                    searchResult.Add(currentItem);
                                }
                            }
                        }

                        // Update all item to make sure none checkbox with a wrong state is displayed, it can happen if sites are removed and refresh is called.
                        foreach (var item in Items)
                        {
                            if (item.IsSearchResult || EntityBrowserPresenter.IsUnderSearchResult(item))
                            {
                                item.IsCheckable = true;
                            }
                            else
                            {
                                item.IsCheckable = false;
                            }
                        }

                        // To prevent too big expanding this limitation is use.
                        if (searchResult.Count <= 5)
                        {
                            // Force expanding of all founded node, this is obligatory.
                            foreach (var browserItem in searchResult)
                            {
                                browserItem.CompleteExpand();
                            }
                        }
                    }

                    // It is now time to expand the root, this will expand the UIElement of the root and show them.
                    foreach (var root in Roots)
                    {
                        root.BeginExpand();
                    }
                }
            }

            StopRefresh();

            if (tooManyResults)
            {
                OnError(EntityBrowserError.TooManyResults);
            }
        }

        /// <summary>
        /// Expand any branch except the hierarchical item one, for instance in the browser branch no business rules should be expanded.
        /// </summary>
        private void ExpandEntityHierarchy(Guid guid, List<IEnumerator<IContinuation>> actions)
        {
            //Since we expand only the newly added branch we need only to look up for an item in the dictionary.
            if (m_dicItems.TryGetValue(guid, out IList<BrowserItem> dicLst) && dicLst != null)
            {
                List<BrowserItem> items = new List<BrowserItem>(dicLst);

                foreach (var item in items)
                {
                    ExpandParentRecursive(item, actions);
                }
            }
        }

        /// <summary>
        /// Expand parent recursively since we want to expand from root to leaf.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="actions"></param>
        private void ExpandParentRecursive(BrowserItem item, List<IEnumerator<IContinuation>> actions)
        {
            var parent = item.Parent;
            if (parent != null)
            {
                actions.Add(parent.CompleteExpandAsync());
                ExpandParentRecursive(parent, actions);
            }
        }
    }
}
