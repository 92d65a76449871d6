/*
 * Builds the entity browser tree of users and user groups that are currently logged on, hung under
 * the system configuration. Refresh runs RefreshAsync on a call-flow executor. RefreshAsync first
 * finds running applications of the chosen ApplicationTypes and collects each application's logged
 * user. It then climbs membership parents level by level and stores every guid it reaches in
 * m_loggedOnEntities. CanInsertEntity and FilterOutEntities, which
 * LoggedOnUserGroupsViewBrowserItem calls on expansion, read that shared set, so results depend on
 * the last completed refresh.
 */
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.ReportQuery;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents a hierarchical view of the logged on users.
    /// </summary>
    public sealed class EntityBrowserLoggedOnUsersView : EntityBrowserHierarchicalView, ILoggedOnUsersExtractor
    {
        /// <summary>
        /// Guids of logged-on users plus every ancestor group reached through membership. It is
        /// cleared and rebuilt at the start of each RefreshAsync.
        /// </summary>
        private readonly HashSet<Guid> m_loggedOnEntities = new HashSet<Guid>();
        private readonly CallflowExecutor m_callflowExecutor = new CallflowExecutor(1, Int32.MaxValue);
        public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
        {
            { EntityType.SystemConfiguration },
            { EntityType.UserGroup },
            { EntityType.User },
        };

        /// <summary>
        /// Gets or sets app types filter for logged on users.
        /// </summary>
        public List<ApplicationType> ApplicationTypes { get; set; }

        /// <summary>
        /// Gets the logged on users entities
        /// </summary>
        public List<Guid> LoggedOnEntities => new List<Guid>(m_loggedOnEntities);

        public EntityBrowserLoggedOnUsersView() : base()
        {
            // The default filter covers two application types; callers can replace the list before
            // refreshing.
            ApplicationTypes = new List<ApplicationType>{ ApplicationType.Synergis, ApplicationType.Security };
        }

        /// <summary>
        /// Despite its name, returns the subset of entitiesToAdd that is present in the logged-on
        /// set. For input {A, B} where only B is logged on, the result is {B}. Before returning, it
        /// runs a synchronous entity query for the kept guids.
        /// </summary>
        public List<Guid> FilterOutEntities(List<Guid> entitiesToAdd)
        {
            var filteredOutEntities = new List<Guid>();
            entitiesToAdd.ForEach(item =>
            {
                if (m_loggedOnEntities.Contains(item))
                {
                    filteredOutEntities.Add(item);
                }
            });

            var guidQuery = new EntityGuidQuery();
            filteredOutEntities.ForEach(item =>
            {
                guidQuery.AddQuery(item, EntityType.Unknown, ValidFlags.Entity);
            });

            Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
            return filteredOutEntities;
        }

        /// <summary>
        /// Users and groups get items specific to this view, so expanding a group goes through
        /// LoggedOnUserGroupsViewBrowserItem. Other types fall back to the base item.
        /// </summary>
        public override BrowserItem CreateBrowserItem(IBOEntity entity)
        {
            switch (entity.Type)
            {
                case EntityType.UserGroup:
                    return new LoggedOnUserGroupsViewBrowserItem(Workspace, Presenter, entity as IBOUserGroup);
                case EntityType.User:
                    return new LoggedOnUsersViewBrowserItem(Workspace, Presenter, entity as IBOUser);
                default:
                    return base.CreateBrowserItem(entity);
            }
        }

        /// <inheritdoc />
        public override bool CanInsertEntity(IBOEntity entity)
        {
            // Only the root configuration and entities collected by the last refresh can enter the
            // tree.
            return entity.EntityGuid == Guids.SystemConfiguration || m_loggedOnEntities.Contains(entity.EntityGuid);
        }

        /// <summary>
        /// The returned AsyncResult completes after the whole call flow ends, and StopRefresh runs
        /// whether it succeeds or fails. On success the callback is handed to base.Refresh inside
        /// RefreshAsync. On failure it is invoked here with the exception.
        /// </summary>
        public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            var ar = new AsyncResult(null, state);
            StartRefresh();
            m_callflowExecutor.BeginExecute(RefreshAsync(filter, callback, state), cfAr =>
            {
                try
                {
                    m_callflowExecutor.EndExecute(cfAr);
                    ar.Complete(null);
                }
                catch (Exception e)
                {
                    ar.Complete(e);
                    callback?.Invoke(ar);
                }
                finally
                {
                    StopRefresh();
                }
            }, null);
            return ar;
        }

        protected override List<Guid> GetParents(IBOEntity entity)
        {
            switch (entity.Type)
            {
                case EntityType.UserGroup:
                case EntityType.User:
                    {
                        var parents = new List<Guid>(entity.Parents);
                        // A user or group with no parents is attached to the system configuration,
                        // so it still appears under the single root built by CreateRootItems.
                        if (parents.Count == 0)
                        {
                            parents.Add(Guids.SystemConfiguration);
                        }

                        return parents;
                    }
                default:
                    return base.GetParents(entity);
            }
        }

        protected override List<BrowserItem> CreateRootItems()
        {
            var rootItems = new List<BrowserItem>();
            var systemConfig = Proxy.EntityManager.SystemConfiguration;

            // If the system configuration is not loaded, the view has no roots.
            if (systemConfig != null)
            {
                rootItems.Add(new LoggedOnUsersViewSystemConfigBrowserItem(Workspace, Presenter, systemConfig));
            }

            return rootItems;
        }

        /// <summary>
        /// A call flow that is resumed after each asynchronous query. Each yield suspends until the
        /// corresponding Begin callback fires.
        /// </summary>
        internal IEnumerator<IContinuation> RefreshAsync(EntityBrowserFilter filter, AsyncCallback callback, object state)
        {
            m_loggedOnEntities.Clear();
            //Query apps table and get at list of loggedOnUser guids
            var appQuery = new EntityRunningStateQuery
            {
                RunningStates = new System.Collections.ObjectModel.Collection<RunningState>
                {
                    RunningState.Running
                },
                EntityTypes =
                {
                    EntityType.Application
                },
                ApplicationTypesFilter = new System.Collections.ObjectModel.Collection<ApplicationType>(ApplicationTypes)
            };

            var queryAr = new AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(appQuery, queryAr.Callback, null);
            yield return queryAr;

            // The running applications' guids are kept in result and reused below to read each
            // application's LoggedUser.
            var result = Proxy.EntityManager.EndEntityQuery(((AsyncContinuation)queryAr).CallbackValue);

            var guidQuery = new EntityGuidQuery();
            result.Results.ForEach(item =>
            {
                // Loads the running applications themselves, so the GetEntity calls after the next
                // yield can find them.
                guidQuery.AddQuery(item, EntityType.Application, ValidFlags.Live);
            });

            queryAr = new AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(guidQuery, queryAr.Callback, null);
            yield return queryAr;

            Proxy.EntityManager.EndEntityQuery(((AsyncContinuation)queryAr).CallbackValue);

            foreach (Guid guid in result.Results)
            {
                IBOApplication appEntity = Proxy.EntityManager.GetEntity<IBOApplication>(guid);
                // Applications that could not be loaded contribute no user.
                if (appEntity != null)
                {
                    m_loggedOnEntities.Add(appEntity.LoggedUser);
                }
            }

            var toFetch = new HashSet<Guid>(m_loggedOnEntities);

            //This makes sure to avalanche missing node into the view.
            while (toFetch.Count > 0)
            {
                // Climbs one membership level per pass. Example: user U belongs to G1, and G1
                // belongs to G2. Pass 1 queries {U} and yields {G1}; pass 2 yields {G2}; pass 3
                // finds no parents and the loop ends. The set is then {U, G1, G2}.
                var parentQuery = new EntityGuidQuery();
                toFetch.ForEach(item =>
                {
                    parentQuery.AddQuery(item, EntityType.User, ValidFlags.Membership);
                });

                queryAr = new AsyncContinuation();
                Proxy.EntityManager.BeginEntityQuery(parentQuery, queryAr.Callback, null);
                yield return queryAr;

                Proxy.EntityManager.EndEntityQuery(((AsyncContinuation)queryAr).CallbackValue);

                var newFetchers = new HashSet<Guid>();
                foreach (Guid guid in toFetch)
                {
                    IBOEntity userEntity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (userEntity != null)
                    {
                        userEntity.Parents.ForEach(item => newFetchers.Add(item));
                    }
                }

                // The next pass queries only the parents found in this pass, and those parents are
                // also recorded as logged-on entities.
                toFetch = newFetchers;
                toFetch.ForEach(item => m_loggedOnEntities.Add(item));
            }

            // Building the tree through base.Refresh happens on the view's dispatcher, after all
            // queries have finished.
            yield return DispatcherContinuation.Switch(Dispatcher);

            base.Refresh(filter, callback, state);
            yield return new CallFlowReturn(true);
        }
    }
}
