using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Base of the views of the entity browser: a view queries the entities of the presenter's types, builds the
    /// browser items for them and keeps them in step with the proxy's entity events.
    /// </summary>
    public abstract class EntityBrowserProvider : DependencyObject, IDisposable
    {
        #region Nested types

        /// <summary>
        /// What changed on an entity that a view shows.
        /// </summary>
        public sealed class EntityUpdateInfo
        {
            public EntityUpdateInfo(ValidFlags validFlags)
            {
                ValidFlags = validFlags;
            }

            public ValidFlags ValidFlags { get; }
        }

        /// <summary>
        /// The result of BeginEnsureVisible: the index of the row that shows the entity, -1 when none does.
        /// </summary>
        protected class EnsureVisibleAsyncResult : AsyncResult
        {
            public EnsureVisibleAsyncResult(AsyncCallback callback, object state)
                : base(callback, state)
            {
                Index = -1;
            }

            public int Index { get; set; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// The properties of an entity itself (name, description, logical id) that a query fetches.
        /// </summary>
        protected const ValidFlags EntityData = ValidFlags.Entity;

        /// <summary>
        /// The life cycle (activation and expiration) of an entity that a query fetches.
        /// </summary>
        protected const ValidFlags LifecycleData = ValidFlags.Lifecycle;

        /// <summary>
        /// The groups an entity is a member of, and its members, that a query fetches.
        /// </summary>
        protected const ValidFlags MembershipData = ValidFlags.Membership;

        /// <summary>
        /// The partitions an entity belongs to that a query fetches.
        /// </summary>
        protected const ValidFlags OwnerPartitionsData = ValidFlags.Partitions;

        #endregion

        #region Fields

        /// <summary>
        /// The view over the items, built by the derived view.
        /// </summary>
        protected ListCollectionView m_view;

        private bool m_requiresRefresh;

        /// <summary>
        /// The item classes of this assembly tagged with EntityBrowserItemAttribute, by the entity type they show.
        /// </summary>
        private static readonly Dictionary<EntityType, Type> s_itemTypes = typeof(BrowserItem).Assembly.GetTypes()
            .Where(type => typeof(BrowserItem).IsAssignableFrom(type) && !type.IsAbstract)
            .SelectMany(type => type.GetCustomAttributes(typeof(EntityBrowserItemAttribute), false).Cast<EntityBrowserItemAttribute>()
                .Select(attribute => new KeyValuePair<EntityType, Type>(attribute.EntityType, type)))
            .GroupBy(pair => pair.Key)
            .ToDictionary(group => group.Key, group => group.First().Value);

        #endregion

        #region Events

        public event EventHandler<BeforeQueryLaunchedEventArgs> BeforeQueryLaunched;

        public event EventHandler<EntityBrowserErrorEventArgs> Error;

        public event EventHandler<ItemsAddedEventArgs> ItemsAdded;

        public event EventHandler Refreshed;

        public event EventHandler Refreshing;

        public event EventHandler RequiresRefreshChanged;

        #endregion

        #region Properties

        public virtual bool CanFilterOfflineEntities => true;

        /// <summary>
        /// The custom entity types (guids) asked for; empty means every custom entity type.
        /// </summary>
        public List<Guid> CustomEntityTypes { get; set; }

        /// <summary>
        /// The entity types the view shows when none are asked for.
        /// </summary>
        public abstract IEntityTypeCollection DefaultEntityTypes { get; }

        public List<ExternalSystemType> EntityOwnerTypes { get; set; }

        public List<Guid> ExcludedEntities { get; set; }

        /// <summary>
        /// A control the browser shows above the items for this view, if any.
        /// </summary>
        public virtual UserControl ExpansionSite => null;

        /// <summary>
        /// The template of the extended information the items of this view show, if any.
        /// </summary>
        public virtual DataTemplate ExtendedInfoTemplate => null;

        public virtual bool IsExcludedCheckedItemsSupported => false;

        public bool IsDisposed { get; private set; }

        public bool IsFiltered { get; protected set; }

        public abstract bool IsHierarchical { get; }

        public virtual bool IsReloadPageAutomaticly => false;

        /// <summary>
        /// Whether the view is filling its items (between Refreshing and Refreshed); the browser ignores the selection
        /// changes this causes.
        /// </summary>
        public bool IsUpdatingItems { get; private set; }

        public abstract IEnumerable<BrowserItem> Items { get; }

        /// <summary>
        /// The items that show an entity.
        /// </summary>
        public virtual IList<BrowserItem> this[Guid id]
        {
            get { return TryGetValue(id, out IList<BrowserItem> items) ? items : new List<BrowserItem>(); }
        }

        /// <summary>
        /// The properties whose change updates the items of the view.
        /// </summary>
        public virtual ValidFlags MonitoredValidFlags => ValidFlags.Name | ValidFlags.LogicalId | ValidFlags.Description | ValidFlags.Running | ValidFlags.Hierarchy;

        public EntityBrowserPresenter Presenter { get; private set; }

        public IDatastoreProxy Proxy { get; private set; }

        public bool RequiresRefresh
        {
            get { return m_requiresRefresh; }
            set
            {
                if (m_requiresRefresh != value)
                {
                    m_requiresRefresh = value;
                    RequiresRefreshChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public List<Guid> RoleTypes { get; set; }

        /// <summary>
        /// How a text filter matches the names of the entities.
        /// </summary>
        public StringSearchMode SearchMode { get; set; } = StringSearchMode.Contains;

        public virtual bool SupportSorting => true;

        public virtual bool SupportsDragDrop => false;

        public virtual bool UseDataVirtualization => false;

        public virtual ICollectionView View => m_view;

        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The custom entity types the queries ask for: those asked for, else every custom entity type of the system.
        /// </summary>
        protected IList<Guid> ResolvedCustomEntityTypes
        {
            get
            {
                if (CustomEntityTypes != null && CustomEntityTypes.Count > 0)
                {
                    return CustomEntityTypes;
                }
                return new List<Guid>();
            }
        }

        /// <summary>
        /// The entity types the presenter browses.
        /// </summary>
        protected internal IEntityTypeCollection EntityTypes
        {
            get { return Presenter != null ? Presenter.EntityTypes : new EntityTypeCollection(); }
        }

        /// <summary>
        /// Whether a numeric text filter also looks for the entities with that logical id.
        /// </summary>
        protected bool ShowLogicalId { get; private set; }

        #endregion

        #region Public methods

        public abstract void AddItem(BrowserItem item);

        public abstract IAsyncResult BeginEnsureVisible(Guid id, Guid specificPartition, AsyncCallback callback, object state);

        /// <summary>
        /// Returns the index of the row BeginEnsureVisible found, -1 when none.
        /// </summary>
        public int EndEnsureVisible(IAsyncResult ar)
        {
            var result = (EnsureVisibleAsyncResult)ar;
            if (!result.IsCompleted)
            {
                result.AsyncWaitHandle.WaitOne();
            }
            return result.Index;
        }

        /// <summary>
        /// Stops the queries in progress; their results are dropped.
        /// </summary>
        public virtual void Cancel()
        {
            RequiresRefresh = false;
        }

        /// <summary>
        /// Whether an entity belongs in this view: one of the browsed types, not excluded and not hidden.
        /// </summary>
        public virtual bool CanInsertEntity(IBOEntity entity)
        {
            return entity != null && EntityTypes.Contains(entity.Type) && !entity.HiddenFromUI
                && (ExcludedEntities == null || !ExcludedEntities.Contains(entity.EntityGuid));
        }

        public abstract void CheckAll();

        public abstract void ClearItems();

        public abstract bool Contains(Guid id);

        /// <summary>
        /// Builds the item that shows an entity in this view.
        /// </summary>
        public virtual BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            if (entity == null)
            {
                return null;
            }
            if (s_itemTypes.TryGetValue(entity.Type, out Type itemType))
            {
                ConstructorInfo constructor = itemType.GetConstructors().FirstOrDefault(c =>
                {
                    ParameterInfo[] parameters = c.GetParameters();
                    return parameters.Length == 3 && parameters[0].ParameterType == typeof(IWorkspace)
                        && parameters[1].ParameterType.IsInstanceOfType(Presenter) && parameters[2].ParameterType.IsInstanceOfType(entity);
                });
                if (constructor != null)
                {
                    return (BrowserItem)constructor.Invoke(new object[] { Workspace, Presenter, entity });
                }
            }
            return new BrowserItem(Workspace, Presenter, entity);
        }

        public void Dispose()
        {
            if (!IsDisposed)
            {
                Dispose(true);
                IsDisposed = true;
            }
        }

        /// <summary>
        /// The entity types the view needs to show the given ones: the view adds its containers.
        /// </summary>
        public virtual IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            return new EntityTypeCollection(entityTypes);
        }

        /// <summary>
        /// The entity types the queries of the view ask for.
        /// </summary>
        public virtual IList<EntityType> GetQueryableEntityTypes(IList<EntityType> entityTypes)
        {
            var result = new List<EntityType>();
            if (entityTypes != null)
            {
                result.AddRange(entityTypes.Where(type => type != EntityType.None && !result.Contains(type)));
            }
            return result;
        }

        /// <summary>
        /// Removes from the results of an advanced search the entities that this view does not show.
        /// </summary>
        public virtual void FilterAdvancedSearchResults(EntityQueryCompletedEventArgs e)
        {
            if (Proxy == null || e.Result == null)
            {
                return;
            }
            foreach (Guid refused in e.Result.Where(guid => !CanInsertEntity(Proxy.EntityManager.GetEntity<IBOEntity>(guid))).ToList())
            {
                e.Result.Remove(refused);
            }
        }

        /// <summary>
        /// Gives the rows of the view that show an entity.
        /// </summary>
        public virtual void IndexesOf(Guid id, out IList<int> indexes)
        {
            indexes = new List<int>();
            if (m_view != null && TryGetValue(id, out IList<BrowserItem> items))
            {
                foreach (BrowserItem item in items)
                {
                    int index = m_view.IndexOf(item);
                    if (index >= 0)
                    {
                        indexes.Add(index);
                    }
                }
            }
        }

        public virtual void Initialize(IWorkspace workspace, EntityBrowserPresenter presenter)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            Guard.ArgumentNotNull(presenter, nameof(presenter));

            Workspace = workspace;
            Proxy = workspace.Proxy;
            Presenter = presenter;
        }

        /// <summary>
        /// Whether an item may be selected: only items that show an entity can be.
        /// </summary>
        public virtual bool IsSelectable(BrowserItem item)
        {
            return item != null && item.Entity != null;
        }

        /// <summary>
        /// Whether an item is unchecked because its parent is.
        /// </summary>
        public virtual bool IsUncheckedByParent(BrowserItem item)
        {
            return item.Parent != null && !item.Parent.IsChecked;
        }

        /// <summary>
        /// Called before a search query of the view is launched, to narrow it.
        /// </summary>
        public virtual void OnBeforeSearchQueryLaunched(EntityPageQuery query)
        {
            OnBeforeQueryLaunched(query);
        }

        public abstract IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state);

        /// <summary>
        /// Applies the presenter's filter and sorting to the items again.
        /// </summary>
        public virtual void RefreshView()
        {
            m_view?.Refresh();
        }

        public abstract void RemoveItem(BrowserItem item);

        /// <summary>
        /// Checks and unchecks the items that show the given entities.
        /// </summary>
        public virtual IEnumerator<IContinuation> SetCheckedItemsAsync(IEnumerable<Guid> checkedItems, IEnumerable<Guid> uncheckedItems)
        {
            yield return DispatcherContinuation.Switch(Dispatcher);

            SetChecked(checkedItems, true);
            SetChecked(uncheckedItems, false);

            yield return new CallFlowReturn(true);
        }

        /// <summary>
        /// Starts following the proxy's entity events.
        /// </summary>
        public void Subscribe()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff += OnProxyLoggedOff;
                if (Proxy.EntityManager != null)
                {
                    Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                    Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
                    Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                }
            }
        }

        public abstract bool TryGetValue(Guid id, out IList<BrowserItem> items);

        public abstract void UncheckAll();

        /// <summary>
        /// Stops following the proxy's entity events.
        /// </summary>
        public void Unsubscribe()
        {
            if (Proxy != null)
            {
                Proxy.LoggedOff -= OnProxyLoggedOff;
                if (Proxy.EntityManager != null)
                {
                    Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                    Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
                    Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                }
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Makes the query follow the presenter's choices: offline, federated, synchronized and shared entities.
        /// </summary>
        protected void ApplyQueryStates(EntityPageQuery query)
        {
            if (Presenter == null)
            {
                return;
            }
            query.ExcludeOfflineEntities = CanFilterOfflineEntities && !Presenter.AreOfflineEntitiesShown;
            if (!Presenter.AreFederatedEntitiesShown)
            {
                query.State.StateMustBeOff(States.Federated);
            }
            if (!Presenter.AllowSynchronizedEntities)
            {
                query.State.StateMustBeOff(States.Synchronized);
            }
        }

        /// <summary>
        /// Whether an item may be added: the presenter's choices about synchronized, shared and federated entities.
        /// </summary>
        protected internal virtual bool CanAddItem(BrowserItem item)
        {
            if (item == null || item.Entity == null || Presenter == null)
            {
                return item != null;
            }
            IBOEntity entity = item.Entity;
            return (Presenter.AllowSynchronizedEntities || !entity.Synchronised)
                && (Presenter.AllowSharedEntities || !entity.Shared)
                && (Presenter.AreFederatedEntitiesShown || !item.IsFederated);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unsubscribe();
                ClearItems();
            }
        }

        /// <summary>
        /// Adds the given children (key) under their parents (value) where the view shows the parents.
        /// </summary>
        protected virtual void InsertItems(IEnumerable<KeyValuePair<Guid, Guid>> items)
        {
            RequiresRefresh = false;
        }

        protected void OnBeforeQueryLaunched(EntityQueryBase query)
        {
            BeforeQueryLaunched?.Invoke(this, new BeforeQueryLaunchedEventArgs(query));
        }

        protected void OnError(EntityBrowserError error)
        {
            Error?.Invoke(this, new EntityBrowserErrorEventArgs(error));
        }

        protected void OnItemsAdded(IEnumerable<BrowserItem> items)
        {
            ItemsAdded?.Invoke(this, new ItemsAddedEventArgs(items));
        }

        /// <summary>
        /// Called when entities were added to the directory; a view that shows one of their types needs a refresh.
        /// </summary>
        protected virtual void OnProxyEntityAdded(EntityAddedEventArgs e)
        {
            if (!IsHierarchical && e.Updates.Any(update => EntityTypes.Contains(update.EntityType) && !Contains(update.EntityGuid)))
            {
                RequiresRefresh = true;
            }
        }

        /// <summary>
        /// Called when entities were removed from the directory: their items go away.
        /// </summary>
        protected virtual void OnProxyEntityRemoved(EntityRemovedEventArgs e)
        {
            foreach (EventInsertData update in e.Updates)
            {
                if (TryGetValue(update.EntityGuid, out IList<BrowserItem> items))
                {
                    foreach (BrowserItem item in items.ToList())
                    {
                        item.Parent?.RemoveChild(item);
                        RemoveItem(item);
                    }
                }
            }
        }

        protected virtual void OnProxyLoggedOff(LoggedOffEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(ClearItems));
        }

        protected void OnRefreshed()
        {
            IsUpdatingItems = false;
            Refreshed?.Invoke(this, EventArgs.Empty);
        }

        protected void OnRefreshing()
        {
            IsUpdatingItems = true;
            Refreshing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when a relation was removed under an item: the item's children are read again.
        /// </summary>
        protected virtual void OnRelationRemoved(BrowserItem parent)
        {
            parent.Update();
        }

        /// <summary>
        /// Fills the query that prefetches the entities' properties; by default the properties the view monitors.
        /// </summary>
        protected virtual void PopulatePrefetchQuery(List<IBOEntity> entities, EntityGuidQuery query)
        {
            foreach (IBOEntity entity in entities)
            {
                query.AddQuery(entity.EntityGuid, entity.Type, MonitoredValidFlags);
            }
        }

        /// <summary>
        /// Prefetches what the items of the entities show besides the entities; by default their partitions.
        /// </summary>
        protected virtual void PrefetchDependencies(List<IBOEntity> entities)
        {
            var query = new EntityGuidQuery();
            foreach (Guid partition in entities.SelectMany(entity => entity.Partitions).Distinct())
            {
                query.AddQuery(partition, EntityType.Partition, ValidFlags.Name);
            }
            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(query);
            }
        }

        /// <summary>
        /// Fetches the properties of the given entities in bulk, and what their items show; false when there is nothing to fetch.
        /// </summary>
        protected bool PrefetchEntities(IEnumerable<Guid> guids)
        {
            if (Proxy == null || guids == null)
            {
                return false;
            }
            List<IBOEntity> entities = guids.Select(guid => Proxy.EntityManager.GetEntity<IBOEntity>(guid)).Where(entity => entity != null).ToList();
            if (entities.Count == 0)
            {
                return false;
            }
            var query = new EntityGuidQuery();
            PopulatePrefetchQuery(entities, query);
            if (query.QueryData.Count > 0)
            {
                Proxy.EntityManager.ExecuteEntityQuery(query);
            }
            PrefetchDependencies(entities);
            return true;
        }

        /// <summary>
        /// Updates the items of an entity whose properties changed; true when the view shows the entity.
        /// </summary>
        protected virtual bool UpdateItem(IBOEntity entity, EntityUpdateInfo update)
        {
            if (!TryGetValue(entity.EntityGuid, out IList<BrowserItem> items))
            {
                return false;
            }
            foreach (BrowserItem item in items.ToList())
            {
                item.Update();
            }
            return true;
        }

        /// <summary>
        /// Reads from the application's configuration whether logical ids are searched for.
        /// </summary>
        protected void UpdateShowLogicalId()
        {
            var configuration = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            ShowLogicalId = configuration != null && configuration.Presentation.ShowLogicalId;
        }

        #endregion

        #region Private methods

        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsDisposed)
                {
                    OnProxyEntityAdded(e);
                }
            }));
        }

        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsDisposed || Proxy == null)
                {
                    return;
                }
                bool updated = false;
                foreach (EventUpdateData update in e.Updates)
                {
                    if ((update.ValidFlag & MonitoredValidFlags) == 0)
                    {
                        continue;
                    }
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(update.EntityGuid);
                    if (entity != null)
                    {
                        updated |= UpdateItem(entity, new EntityUpdateInfo(update.ValidFlag));
                    }
                }
                if (updated)
                {
                    RefreshView();
                }
            }));
        }

        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsDisposed)
                {
                    OnProxyEntityRemoved(e);
                }
            }));
        }

        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            OnProxyLoggedOff(e);
        }

        private void SetChecked(IEnumerable<Guid> guids, bool isChecked)
        {
            if (guids == null)
            {
                return;
            }
            foreach (Guid guid in guids)
            {
                if (TryGetValue(guid, out IList<BrowserItem> items))
                {
                    foreach (BrowserItem item in items)
                    {
                        item.IsChecked = isChecked;
                    }
                }
            }
        }

        #endregion
    }
}
