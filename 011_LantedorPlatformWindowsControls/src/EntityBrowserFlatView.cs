using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Flat view to browse for entities.
    /// </summary>
    public class EntityBrowserFlatView : EntityBrowserProvider
    {
        private readonly Dictionary<Guid, BrowserItem> m_dicItems = new Dictionary<Guid, BrowserItem>();
        private readonly ObservableCollection<BrowserItem> m_items = new ObservableCollection<BrowserItem>();
        private IAsyncResult m_currentAsyncResult;
        private IAsyncResult m_currentLogicalIdAsyncResult;
        private int m_pendingQueries;
        #region Properties

        /// <summary>
        /// Return the common set of entity types the browser
        /// will be interested with.
        /// </summary>
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get { return new EntityTypeCollection(); }
        }

        /// <summary>
        /// External System GUID for filtering entity browser results to the owning external system.
        /// </summary>
        public Guid ExternalSystem { get; set; }

        /// <summary>
        /// Indicates if the browser supports excluded checked items or not.
        /// </summary>
        public override bool IsExcludedCheckedItemsSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Indicates if the browser is hierarchical or not.
        /// </summary>
        public override bool IsHierarchical
        {
            get { return false; }
        }

        /// <summary>
        /// List of items in the browser. This enumeration doesn't need to match with the ItemsControl
        /// content, but it has to contain only unique items.
        /// </summary>
        public override IEnumerable<BrowserItem> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// Flat view doesn't support data virtualization.
        /// </summary>
        public override bool UseDataVirtualization
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Creates a new instance of EntityBrowserFlatView.
        /// </summary>
        public EntityBrowserFlatView()
        {
            m_view = CollectionViewSource.GetDefaultView(m_items) as ListCollectionView;
        }

        /// <summary>
        /// Called when an entity has been added to the cache.
        /// Flags the browser for refresh if a new entity of a browsed type is not listed yet.
        /// </summary>
        /// <param name="e">The entity added.</param>
        protected override void OnProxyEntityAdded(EntityAddedEventArgs e)
        {
            base.OnProxyEntityAdded(e);
            foreach (EventInsertData update in e.Updates)
            {
                if (EntityTypes.Contains(update.EntityType))
                {
                    if (!m_dicItems.ContainsKey(update.EntityGuid))
                    {
                        RequiresRefresh = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called when an entity has been removed from the cache.
        /// If the item removed has an attached browser item, remove that browser item.
        /// </summary>
        /// <param name="e">The entity removed.</param>
        protected override void OnProxyEntityRemoved(EntityRemovedEventArgs e)
        {
            base.OnProxyEntityRemoved(e);
            foreach (EventInsertData update in e.Updates)
            {
                IList<BrowserItem> entityItems;
                if (TryGetValue(update.EntityGuid, out entityItems))
                {
                    foreach (BrowserItem bi in entityItems)
                    {
                        RemoveItem(bi);
                    }
                }
            }
        }

        private void OnEntityQueryCompleted(IAsyncResult ar, bool allowSynchronousCall = false)
        {
            var resultEntityQuery = Proxy.EntityManager.EndEntityQuery(ar);
            if (!Equals(m_currentAsyncResult, ar) || (ar.CompletedSynchronously && !allowSynchronousCall))
            {
                return;
            }

            if (resultEntityQuery != null)
            {
                List<Guid> result = resultEntityQuery.Results;

                PrefetchEntities(result);
                var refreshResultEntities = new List<IBOEntity>();
                foreach (Guid guid in result)
                {
                    var item = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (item != null)
                    {
                        refreshResultEntities.Add(item);
                    }
                }
                Action insertQueryResults = () => { InsertQueryResults(refreshResultEntities, ar); };
                Dispatcher.BeginInvoke(insertQueryResults);
            }
        }

        private void OnSearchLogicalIdEntityQueryCompleted(IAsyncResult ar, bool allowSynchronousCall = false)
        {
            var resultEntityQuery = Proxy.EntityManager.EndEntityQuery(ar);
            if (!Equals(m_currentLogicalIdAsyncResult, ar) || (ar.CompletedSynchronously && !allowSynchronousCall))
            {
                return;
            }

            if (resultEntityQuery != null)
            {
                List<Guid> result = resultEntityQuery.Results;

                PrefetchEntities(result);
                var refreshResultEntities = new List<IBOEntity>();
                foreach (Guid guid in result)
                {
                    var item = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (item != null)
                    {
                        refreshResultEntities.Add(item);
                    }
                }
                Action insertQueryResults = () => { InsertQueryResults(refreshResultEntities, ar); };
                Dispatcher.BeginInvoke(insertQueryResults);
            }
        }
        #region IEntityBrowserProvider Members

        /// <summary>
        /// Add an item to the browser. This method doesn't need to be called from the UI thread.
        /// </summary>
        /// <param name="item">Browser item.</param>
        public override void AddItem(BrowserItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            if (ExcludedEntities != null && ExcludedEntities.Contains(item.Guid))
            {
                return;
            }

            if (!CanAddItem(item))
            {
                return;
            }

            if (Presenter.CheckedItems.Contains(item.Guid))
            {
                item.IsChecked = true;
            }

            if (!m_dicItems.ContainsKey(item.Guid) && item.Entity != null && FeatureAvailabilityManager.Instance.IsAvailable(item.Entity.Type))
            {
                m_items.Add(item);
                m_dicItems.Add(item.Guid, item);
            }
        }

        /// <summary>
        /// Begin to locate an entity in the browser.
        /// </summary>
        /// <param name="id">Unique Id of the item to find.</param>
        /// <param name="callback">Callback delegate when the operation completed.</param>
        /// <param name="state">Custom state used in given callback.</param>
        /// <returns>A IAsyncResult object.</returns>
        public override IAsyncResult BeginEnsureVisible(Guid id, Guid specificPartition, AsyncCallback callback, object state)
        {
            BrowserItem bi;
            var result = new EnsureVisibleAsyncResult(callback, state) { Index = -1 };

            //If the item has been already found, directly return the result.
            if (m_dicItems.TryGetValue(id, out bi))
            {
                result.Index = m_view.IndexOf(bi);
                result.Complete();
            }
            //Else refresh the view to ensure the item we want is loaded.
            else
            {
                AsyncCallback refreshCallback = ar =>
                {
                    //Set the index in the result of the found index for the given guid.
                    if (m_dicItems.TryGetValue(id, out bi))
                    {
                        result.Index = m_view.IndexOf(bi);
                    }

                    result.Complete();
                };

                Presenter.Refresh(false, refreshCallback, null);
            }
            return result;
        }

        /// <summary>
        /// Check all items in the browser.
        /// </summary>
        public override void CheckAll()
        {
            BrowserItem[] items = m_items.ToArray();
            foreach (BrowserItem bi in items)
            {
                bi.IsChecked = true;
            }
        }

        /// <summary>
        /// Clear all items in the browser.
        /// </summary>
        public override void ClearItems()
        {
            m_items.Clear();
            m_dicItems.Clear();
        }

        /// <summary>
        /// Returns true if given entity id is contains in the browser, false otherwise.
        /// </summary>
        /// <param name="id">Unique Id of the browser item to find.</param>
        public override bool Contains(Guid id)
        {
            return m_dicItems.ContainsKey(id);
        }

        /// <summary>
        /// Initialize the browser.
        /// </summary>
        /// <param name="workspace">Workspace used by the browser.</param>
        /// <param name="presenter">EntityBrowser class with which the provider is associated.</param>
        public override void Initialize(IWorkspace workspace, EntityBrowserPresenter presenter)
        {
            base.Initialize(workspace, presenter);
            m_view.Filter = presenter.FilterEntity;
        }

        /// <summary>
        /// Refresh the browser. This method doesn't need to be called from the UI thread.
        /// </summary>
        /// <param name="filter">An instance of EntityBrowserFilter holding different browser configurations.</param>
        /// <param name="callback">Callback delegate when the operation completed.</param>
        /// <param name="state">Custom state used in given callback.</param>
        /// <returns>A IAsyncResult object.</returns>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            m_currentAsyncResult = null;
            m_currentLogicalIdAsyncResult = null;
            OnRefreshing();
            ClearItems();
            IList<EntityType> entityTypes = GetQueryableEntityTypes(filter.EntityTypes);
            var result = new AsyncResult(callback, state);

            if (filter.DataSource != null)
            {
                OnRefreshing();
                var guids = new List<Guid>(filter.DataSource);
                PrefetchEntities(guids);
                var entities = new List<IBOEntity>();
                foreach (Guid guid in guids)
                {
                    var item = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (item != null)
                    {
                        entities.Add(item);
                    }
                }

                foreach (IBOEntity entity in entities)
                {
                    BrowserItem bi = CreateBrowserItem(entity);

                    if (bi != null)
                    {
                        AddItem(bi);
                    }
                }
                Presenter.EnqueueRefreshCallback(result);
                OnRefreshed();

            }
            else if (entityTypes.Count > 0)
            {
                UpdateShowLogicalId();
                ClearItems();
                var query = CreatePageQuery();
                if (!string.IsNullOrEmpty(filter.TextFilter))
                {
                    query.Name = filter.TextFilter;
                    query.NameSearchMode = StringSearchMode.Contains;
                }

                if (query.EntityTypes.Contains(EntityType.ExternalSystem))
                {
                    foreach (var roleType in RoleTypes)
                    {
                        query.EntityTypes.Add(EntityType.ExternalSystem, new[] { (byte)RoleGuids.GetExternalSystemType(roleType) });
                    }
                }

                if (query.EntityTypes.Contains(EntityType.CustomEntity))
                {
                    foreach (Guid resolvedType in ResolvedCustomEntityTypes)
                    {
                        query.CustomTypes.Add(resolvedType);
                    }
                }

                if (EntityOwnerTypes != null)
                {
                    query.EntityExternalSystemTypes = EntityOwnerTypes;
                }

                if (ExternalSystem != Guid.Empty)
                {
                    query.ExternalSystem = ExternalSystem;
                }

                //Request only the number of items to display in the browser.
                query.Page = 1;
                query.PageSize = -1;
                query.MaxResultsCount = 10000;

                OnBeforeQueryLaunched(query);

                m_pendingQueries = ShowLogicalId && !string.IsNullOrWhiteSpace(filter.TextFilter) && int.TryParse(filter.TextFilter, out _) ? 2 : 1;

                m_currentAsyncResult = Proxy.EntityManager.BeginEntityQuery(query, (ar) =>
                {
                    OnEntityQueryCompleted(ar);
                }, result);

                if (m_currentAsyncResult.CompletedSynchronously)
                {
                    OnEntityQueryCompleted(m_currentAsyncResult, true);
                }

                // When logical ids are shown and the text filter is a number, a second query
                // looks for entities whose logical id matches that number.
                if (ShowLogicalId && !string.IsNullOrWhiteSpace(filter.TextFilter) && int.TryParse(filter.TextFilter, out int logicalId))
                {
                    var logicalIdResults = result;
                    var logicalIdQuery = CreatePageQuery();
                    logicalIdQuery.Name = null;
                    logicalIdQuery.LogicalId = logicalId;

                    if (logicalIdQuery.EntityTypes.Contains(EntityType.ExternalSystem))
                    {
                        foreach (var roleType in RoleTypes)
                        {
                            logicalIdQuery.EntityTypes.Add(EntityType.ExternalSystem, new[] { (byte)RoleGuids.GetExternalSystemType(roleType) });
                        }
                    }

                    if (logicalIdQuery.EntityTypes.Contains(EntityType.CustomEntity))
                    {
                        foreach (Guid resolvedType in ResolvedCustomEntityTypes)
                        {
                            logicalIdQuery.CustomTypes.Add(resolvedType);
                        }
                    }

                    if (EntityOwnerTypes != null)
                    {
                        logicalIdQuery.EntityExternalSystemTypes = EntityOwnerTypes;
                    }

                    if (ExternalSystem != Guid.Empty)
                    {
                        logicalIdQuery.ExternalSystem = ExternalSystem;
                    }

                    //Request only the number of items to display in the browser.
                    logicalIdQuery.Page = 1;
                    logicalIdQuery.PageSize = -1;
                    logicalIdQuery.MaxResultsCount = 10000;

                    OnBeforeQueryLaunched(logicalIdQuery);

                    m_currentLogicalIdAsyncResult = Proxy.EntityManager.BeginEntityQuery(logicalIdQuery, (ar) =>
                    {
                        OnSearchLogicalIdEntityQueryCompleted(ar);
                    }, logicalIdResults);

                    if (m_currentLogicalIdAsyncResult.CompletedSynchronously)
                    {
                        OnSearchLogicalIdEntityQueryCompleted(m_currentLogicalIdAsyncResult, true);
                    }
                }
            }
            else
            {
                Presenter.EnqueueRefreshCallback(result);
                OnRefreshed();
            }
            return result;
        }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        public override void RefreshView()
        {
            m_view.Refresh();
        }

        /// <summary>
        /// Remove an item from the browser. This method doesn't need to be called from the UI thread.
        /// </summary>
        /// <param name="item">Browser item to remove.</param>
        public override void RemoveItem(BrowserItem item)
        {
            m_items.Remove(item);
            m_dicItems.Remove(item.Guid);
        }

        /// <summary>
        /// Attempts to get the list of items from the browser.
        /// </summary>
        /// <param name="id">Browser item to get.</param>
        /// <param name="items">List of items returned.</param>
        public override bool TryGetValue(Guid id, out IList<BrowserItem> items)
        {
            items = null;
            BrowserItem bi;

            if (m_dicItems.TryGetValue(id, out bi))
            {
                items = new List<BrowserItem> { bi };
            }
            return items != null;
        }

        /// <summary>
        /// Un-check all items in the browser.
        /// </summary>
        public override void UncheckAll()
        {
            BrowserItem[] items = m_items.ToArray();
            foreach (BrowserItem bi in items)
            {
                bi.IsChecked = false;
            }
        }
        #endregion

        #region Protected Methods
        protected virtual EntityPageQuery CreatePageQuery()
        {
            EntityPageQuery query = new EntityPageQuery();
            query.EntityTypes.AddRange(EntityTypes);
            query.ValidFlag = ValidFlags.LogicalId | ValidFlags.BrowserVisibility;
            query.State.StateMustBeOff(States.Disabled);
            query.ExcludedGuids = ExcludedEntities;
            ApplyQueryStates(query);
            return query;
        }

        protected virtual void InsertQueryResults(IEnumerable<IBOEntity> entities)
        {
            foreach (IBOEntity entity in entities)
            {
                BrowserItem bi = CreateBrowserItem(entity);

                if (bi != null)
                {
                    AddItem(bi);
                }
            }
        }

        #endregion

        #region Private Methods

        private void InsertQueryResults(IEnumerable<IBOEntity> entities, IAsyncResult ar)
        {
            if (IsDisposed)
            {
                return;
            }

            InsertQueryResults(entities);
            if (Interlocked.Decrement(ref m_pendingQueries) > 0)
            {
                return;
            }
            Presenter.EnqueueRefreshCallback((AsyncResult)ar.AsyncState);

            OnRefreshed();
        }

        #endregion
    }
}
