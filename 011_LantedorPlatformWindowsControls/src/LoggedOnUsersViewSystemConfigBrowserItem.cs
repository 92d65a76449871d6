using System;
using System.Collections.Generic;

using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents a browser item for the Logged on users view with synergis configuration.
    /// </summary>
    public class LoggedOnUsersViewSystemConfigBrowserItem
        : SystemConfigurationBrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoggedOnUsersViewSystemConfigBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace that encapsulates this application within its menu and window management system.</param>
        /// <param name="presenter"> Specifies the presenter.</param>
        /// <param name="entity"> Specifies the Entity.</param>
        public LoggedOnUsersViewSystemConfigBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOSystemConfiguration entity) : base(workspace, presenter, entity)
        {
        }

        /// <summary>
        /// Returns a collection of item generated after expanding the current instance.
        /// </summary>
        public override IEnumerator<IContinuation> ExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            AsyncContinuation continuation = null;

            List<Guid> entityGuids = new List<Guid>();
            var provider = Presenter.Provider as EntityBrowserLoggedOnUsersView;
            if (provider != null)
            {
                if(provider.IsFiltered)
                {
                   yield break;
                }

                IEntityQuery entityQuery = (IEntityQuery)new UserRootEntitiesPageQuery();
                continuation = new AsyncContinuation();
                Proxy.EntityManager.BeginEntityQuery(entityQuery, continuation.Callback, null);
                yield return continuation;

                yield return DispatcherContinuation.Switch(Dispatcher);

                var quiryResult = Proxy.EntityManager.EndEntityQuery(continuation.CallbackValue);
                if(quiryResult != null && quiryResult.Results.Count > 0)
                {
                    entityGuids = quiryResult.Results;
                }

                //After get the logged on user rootEntities we should use the Filter Rules to filter out the entity
                entityGuids = provider.FilterOutEntities(entityGuids);

                foreach (Guid entityId in entityGuids)
                {
                    IBOEntity userEntity = Proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                    if (userEntity != null)
                    {
                        BrowserItem item = Presenter.Provider.CreateBrowserItem(userEntity);
                        AddChild(item);
                    }
                }
            }

            yield return new Lantedor.Concurrency.CallFlowReturn(entityGuids);
        }
    }
}
