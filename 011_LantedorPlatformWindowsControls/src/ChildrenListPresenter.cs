/*
 * Keeps the child entities of one entity as EntityItem rows in a WPF collection view sorted by
 * name. Setting Entity calls Refresh. Refresh clears the rows, then prefetches the children's
 * details on a thread-pool thread and posts a dispatcher action that rebuilds the rows under the
 * m_dicItems lock. Initialize must supply the proxy first, because inserting and prefetching go
 * through Proxy. Proxy invalidation events either update existing rows or run
 * MembershipInvalidated, which compares the entity's Children with m_hashMembers. AddChild and
 * RemoveChild change only the entity; the rows change only through Refresh or
 * MembershipInvalidated.
 */
namespace Lantedor.Platform.Windows.Controls
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Data;
    using System.Windows.Threading;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

    #endregion

    /// <summary>
    /// Presentation and query cache of children entities.
    /// </summary>
    public class ChildrenListPresenter : DispatcherObject, IEventLauncherSynchronize, IDisposable
    {
        /// <summary>
        /// Entity whose children are listed; while it is null the list stays empty and the add,
        /// remove and membership calls return at once.
        /// </summary>
        private IBOEntity m_boEntity;
        /// <summary>
        /// Maps each child guid to its row; it is also the lock object for edits of the three
        /// collections on the refresh, membership and invalidation paths.
        /// </summary>
        protected Dictionary<Guid, EntityItem> m_dicItems = new Dictionary<Guid, EntityItem>();
        /// <summary>
        /// Backing list of m_view. It holds the same items as m_dicItems, and their order comes
        /// from the view's sort description.
        /// </summary>
        private readonly List<EntityItem> m_itemsView = new List<EntityItem>();
        private ICollectionView m_view;
        /// <summary>
        /// Guids that passed InsertItem's filters. MembershipInvalidated diffs against this set, so
        /// a filtered-out child shows up as an addition on every membership change and is checked
        /// again each time.
        /// </summary>
        private readonly HashSet<Guid> m_hashMembers = new HashSet<Guid>();

        #region Events

        /// <summary>
        /// Raised when the list is being refreshed.
        /// </summary>
        public event EventHandler Refreshing;

        /// <summary>
        /// Raised when the list is refreshed
        /// </summary>
        public event EventHandler Refreshed;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the items of the view.
        /// </summary>
        public ReadOnlyCollection<Guid> Items
        {
            get
            {
                // The keys are copied under the lock, so the caller gets a snapshot that later
                // inserts or removals do not change.
                lock (m_dicItems)
                {
                    Guid[] keys = new Guid[m_dicItems.Count];
                    m_dicItems.Keys.CopyTo(keys, 0);
                    return new ReadOnlyCollection<Guid>(keys);
                }
            }
        }

        /// <summary>
        /// Gets or sets the entity for which we present the children.
        /// </summary>
        public IBOEntity Entity
        {
            get { return m_boEntity; }

            set
            {
                m_boEntity = value;
                // Assigning even the same entity clears and reloads the list; an assignment made
                // while an earlier refresh is still pending reloads once that refresh ends.
                Refresh();
            }
        }

        /// <summary>
        /// Gets if the entity instance can be synchronized to the dispatcher thread
        /// </summary>
        /// <remarks>
        /// Returning False there is no need of using the eventLauncher for delegates
        /// </remarks>
        public bool Synchronize
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the view associated to this presenter.
        /// </summary>
        public ICollectionView View
        {
            get { return m_view; }
        }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        protected IDatastoreProxy Proxy
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the ChildrenListPresenter class.
        /// </summary>
        public ChildrenListPresenter()
        {
            // The view is built once over m_itemsView. A plain List raises no change
            // notifications, so later code edits that list and then calls m_view.Refresh.
            CreateView();
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Initialize the instance
        /// </summary>
        /// <param name="proxy"></param>
        public void Initialize(IDatastoreProxy proxy)
        {
            // Must run before any refresh inserts rows, since InsertItem and Prefetch dereference
            // Proxy. A null proxy is stored, but no events are subscribed.
            Proxy = proxy;
            SubscribeProxy();
        }

        /// <summary>
        /// Associate the entity to the referenced entity
        /// </summary>
        public void AddChild(Guid guidEntity)
        {
            List<Guid> lstEntities = new List<Guid>();
            lstEntities.Add(guidEntity);

            // Wraps the single guid so it goes through the same loop as AddChildren.
            AddChildren(lstEntities);
        }

        /// <summary>
        /// Associate the entity to the referenced entities
        /// </summary>
        public void AddChildren(List<Guid> lstEntities)
        {
            if (m_boEntity == null)
            {
                return;
            }
            // Only the entity's membership is changed here; the displayed rows are left as they
            // are.
            foreach (Guid guidChildren in lstEntities)
            {
                m_boEntity.AddChild(guidChildren);
            }
        }

        /// <summary>
        /// Dissociate the entity from the referenced entities
        /// </summary>
        public void RemoveChild(Guid guidEntity)
        {
            List<Guid> lstEntities = new List<Guid>();
            lstEntities.Add(guidEntity);

            // Wraps the single guid so it goes through the same loop as RemoveChildren.
            RemoveChildren(lstEntities);
        }

        /// <summary>
        /// Dissociate the entity from the referenced entities
        /// </summary>
        public void RemoveChildren(List<Guid> lstEntities)
        {
            if (m_boEntity == null)
            {
                return;
            }
            foreach (Guid guidChildren in lstEntities)
            {
                m_boEntity.RemoveChild(guidChildren);
            }
        }

        /// <summary>
        /// Refresh the content of the list
        /// </summary>
        public void Refresh()
        {
            // m_isRefreshing is set in OnRefreshing and cleared in OnRefreshed on the worker
            // thread, so a call made before that point is queued and runs once that refresh ends.
            if (m_isRefreshing)
            {
                m_isRefreshPending = true;
                return;
            }

            OnRefreshing();
            // The collections are emptied on the calling thread now; the view itself is refreshed
            // only by the dispatcher action that DeferedRefresh posts.
            lock (m_dicItems)
            {
                ClearItems();
            }
            // The child lookup and the prefetch query run away from the caller's thread in
            // DeferedRefresh.
            ThreadPool.QueueUserWorkItem(DeferedRefresh);
        }

        /// <summary>
        /// Explicitely handle a membership update event.
        /// </summary>
        public void MembershipInvalidated()
        {
            // Skipped during a refresh because the pending rebuild reads the full Children set
            // anyway.
            if (m_isRefreshing || m_boEntity == null)
            {
                return;
            }

            lock (m_dicItems)
            {
                bool isViewChanged = false;
                // When an override returns false, no diff is made and isViewChanged stays false,
                // so the view is not refreshed.
                bool isQueryNeeded = EnsureQueryIsNeeded();

                if (isQueryNeeded)
                {
                    // Example: Children {A,B,C} with members {A,B} gives lstAdds {C}; Children
                    // {A,B} with members {A,B,D} gives lstRemoves {D}.
                    HashSet<Guid> lstAdds = new HashSet<Guid>(m_boEntity.Children);
                    lstAdds.ExceptWith(m_hashMembers);

                    // Only the new guids are prefetched, so C's details are queried before its row
                    // is created.
                    Prefetch(lstAdds);
                    foreach (Guid guid in lstAdds)
                    {
                        // InsertItem returns false for duplicates, unknown entities, hidden
                        // entities and types that are not displayed, so only rows that were really
                        // added mark the view as changed.
                        if (InsertItem(guid))
                        {
                            isViewChanged = true;
                        }
                    }

                    HashSet<Guid> lstRemoves = new HashSet<Guid>(m_hashMembers);
                    lstRemoves.ExceptWith(m_boEntity.Children);
                    foreach (Guid guid in lstRemoves)
                    {
                        // Every guid in lstRemoves comes from m_hashMembers, which holds the same
                        // keys as m_dicItems, so each removal takes effect.
                        RemoveItem(guid);
                        isViewChanged = true;
                    }
                }

                if (isViewChanged)
                {
                    // m_view belongs to the dispatcher thread. Off that thread the refresh is
                    // posted without waiting, so the lock is never held across a dispatcher wait.
                    if (Dispatcher.CheckAccess())
                    {
                        m_view.Refresh();
                    }
                    else
                    {
                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(m_view.Refresh));
                    }
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// EntityInvalidated is attached only if EntityManager already exists at Initialize time;
        /// UnsubscribeProxy mirrors the same checks.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn += OnProxyLogOn;
                Proxy.LoggedOff += OnProxyLogOff;

                if (Proxy.EntityManager != null)
                {
                    Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                }
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOn -= OnProxyLogOn;
                Proxy.LoggedOff -= OnProxyLogOff;

                if (Proxy.EntityManager != null)
                {
                    Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                }
            }
        }

        /// <summary>
        /// Create the ICollectionView and set the grouping and sort descriptions.
        /// </summary>
        protected void CreateView()
        {
            m_view = System.Windows.Data.CollectionViewSource.GetDefaultView(m_itemsView);
            // Sorting by EntityItem's name property keeps rows in ascending name order after each
            // m_view.Refresh, whatever order they were inserted in.
            m_view.SortDescriptions.Add(new SortDescription(EntityItem.NameProperty.Name, ListSortDirection.Ascending));
        }

        private void ClearItems()
        {
            // The three collections are always cleared together, so the set and the dictionary
            // hold the same guids and the list holds their items.
            m_hashMembers.Clear();
            m_dicItems.Clear();
            m_itemsView.Clear();
        }

        private bool InsertItem(Guid guid)
        {
            // Duplicate guids are rejected here, so a child present in both the diff and an
            // earlier insert gets only one row.
            if (m_dicItems.ContainsKey(guid))
            {
                return false;
            }

            // Unknown entities are skipped here; the checks that follow also skip types the
            // security manager does not display, types whose definition is not securable, and
            // entities hidden from the UI.
            var boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
            if (boEntity == null)
            {
                return false;
            }

            var display = Proxy.SecurityManager.IsEntityTypeDisplayed(boEntity.Type);
            if (!display)
            {
                return false;
            }

            if (!Lantedor.Sentinel.Common.Config.Define.GlobalTypes.GetEntityDefinition(boEntity.Type).IsSecurable || boEntity.HiddenFromUI)
            {
                return false;
            }

            EntityItem item = new EntityItem(Proxy, guid);

            // The three collections are updated together so that RemoveItem and the membership
            // diff find the guid in each of them.
            m_hashMembers.Add(guid);
            m_dicItems.Add(guid, item);
            m_itemsView.Add(item);
            return true;
        }

        private bool RemoveItem(Guid guid)
        {
            if (!m_dicItems.ContainsKey(guid))
            {
                return false;
            }

            // The item is fetched before its key is removed, because removing it from m_itemsView
            // needs that same instance.
            EntityItem item = m_dicItems[guid];
            m_hashMembers.Remove(guid);
            m_dicItems.Remove(guid);
            m_itemsView.Remove(item);
            return true;
        }

        /// <summary>
        /// Query the information of the given entities.
        /// </summary>
        protected virtual void Prefetch(IEnumerable<Guid> lst)
        {
            // All the given guids go into one batched query. Folders get a second entry for the
            // same guid with an additional flag.
            EntityGuidQuery query = new EntityGuidQuery();

            foreach (Guid guid in lst)
            {
                IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);

                if (boEntity != null)
                {
                    // Over-query, too many info, but legacy code relies on
                    // the full set of info being available at query time.
                    query.AddQuery(guid, boEntity.Type, ValidFlags.Configuration | ValidFlags.State | ValidFlags.Tag | (ValidFlags)0x04000002);

                    switch (boEntity.Type)
                    {
                        case Lantedor.Synergis.Common.Enumerations.EntityType.Folder:
                            query.AddQuery(guid, boEntity.Type, (ValidFlags)8);
                            break;
                    }
                }
            }

            // Guids the entity manager does not know add no entry, so an empty or fully unknown
            // input sends no query at all.
            int nCount = query.QueryData.Count;
            if (nCount > 0)
            {
                Proxy.EntityManager.EntityQuery(query);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; only the posted action touches the collections and the
        /// view.
        /// </summary>
        private void DeferedRefresh(object state)
        {
            HashSet<Guid> lstChildren = null;
            m_isRefreshPending = false;
            try
            {
                if (m_boEntity != null)
                {
                    bool isQueryNeeded = EnsureQueryIsNeeded();
                    if (isQueryNeeded)
                    {
                        // The Children snapshot is taken on the worker thread and captured by the
                        // action. It stays null when there is no entity or no query is needed, and the
                        // rebuild then leaves the list empty.
                        lstChildren = new HashSet<Guid>(m_boEntity.Children);
                        Prefetch(lstChildren);
                    }
                }
            }
            catch
            {
                lstChildren = null;
            }

            Action action = new Action(() =>
                {
                    try
                    {
                        lock (m_dicItems)
                        {
                            // Clearing again on the dispatcher drops any rows a membership diff
                            // added after Refresh, so the rebuild starts from an empty list.
                            ClearItems();
                            if (lstChildren != null)
                            {
                                foreach (Guid guid in lstChildren)
                                {
                                    InsertItem(guid);
                                }
                            }
                            m_view.Refresh();
                        }
                    }
                    catch
                    {
                    }
                });
            // BeginInvoke does not wait, so OnRefreshed can clear the flag and raise Refreshed on
            // this worker thread before the rebuild has run.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);

            OnRefreshed();
            if (m_isRefreshPending)
            {
                m_isRefreshPending = false;
                Refresh();
            }
        }

        /// <summary>
        /// Determine if we should query the list of children or if we assume it is already there.
        /// </summary>
        protected virtual bool EnsureQueryIsNeeded()
        {
            // The base version always returns true. An override that returns false leaves
            // refreshes empty and turns membership changes into no-ops.
            return true;
        }

        #endregion

        #region State variables

        private bool m_isRefreshing;
        private volatile bool m_isRefreshPending;

        #endregion

        #region Events Handling
        private void OnRefreshing()
        {
            // The flag is set before Refreshing is raised, so a handler that calls Refresh is
            // ignored.
            m_isRefreshing = true;
            if (Refreshing != null)
            {
                Refreshing(this, EventArgs.Empty);
            }
        }

        private void OnRefreshed()
        {
            m_isRefreshing = false;
            if (Refreshed != null)
            {
                Refreshed(this, EventArgs.Empty);
            }
        }

        private void OnProxyLogOn(object sender, LoggedOnEventArgs args)
        {
        }

        private void OnProxyLogOff(object sender, LoggedOffEventArgs args)
        {
            // Empties the collections and refreshes the view; the entity is kept, so a later
            // Refresh reloads its children.
            lock (m_dicItems)
            {
                ClearItems();
            }
            if (Dispatcher.CheckAccess())
            {
                m_view.Refresh();
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(m_view.Refresh));
            }
        }

        /// <summary>
        /// Runs on whichever thread raises the event; the rows are looked up under the lock and the
        /// UI work is marshaled below.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (m_boEntity == null)
            {
                return;
            }

            HashSet<EntityItem> updates = new HashSet<EntityItem>();
            bool isMembershipInvalidated = false;

            foreach (Synergis.Routables.Events.EventUpdateData data in e.Updates)
            {
                Guid guidEntity = data.EntityGuid;
                ValidFlags flags = data.ValidFlag;

                // Configuration, state or tag changes matter only for guids that already have a
                // row; those rows are gathered so each is updated once.
                if (flags.HasFlag(ValidFlags.Configuration) || flags.HasFlag(ValidFlags.State) || flags.HasFlag(ValidFlags.Tag))
                {
                    lock (m_dicItems)
                    {
                        EntityItem item;
                        if (m_dicItems.TryGetValue(guidEntity, out item))
                        {
                            updates.Add(item);
                        }
                    }
                }

                // Any membership flag in the batch triggers one full diff, whichever entity it
                // names.
                if (flags.HasFlag(ValidFlags.Membership) || flags.HasFlag(ValidFlags.MembershipIndirectGroup))
                {
                    isMembershipInvalidated = true;
                }
            }

            // Both operands are bool, so the non-short-circuit | gives the same result as ||.
            if (updates.Count > 0 | isMembershipInvalidated)
            {
                // Row updates and the membership diff run together on the dispatcher; the action
                // runs at once when the event already arrived on that thread.
                Action uiUpdate = () =>
                    {
                        foreach (EntityItem item in updates)
                        {
                            item.Update();
                        }

                        if (isMembershipInvalidated)
                        {
                            MembershipInvalidated();
                        }
                    };

                if (Dispatcher.CheckAccess())
                {
                    uiUpdate.Invoke();
                }
                else
                {
                    Dispatcher.BeginInvoke(DispatcherPriority.Normal, uiUpdate);
                }
            }
        }

        #endregion

        public void Dispose()
        {
            // Only detaches the proxy events; the entity and the collections are kept.
            UnsubscribeProxy();
        }
    }
}
