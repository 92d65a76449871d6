/*
 * The workspace service that gathers the map objects of a map: it asks, on the thread pool, the map object providers
 * of the workspace's services (the global ones, or only those the query names), highest priority first, and keeps
 * each object once. A provider that fails is skipped. The changes the providers tell are handed on to the maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.SharedComponents;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Workspace;

namespace Lantedor.Platform.Maps.Logic
{
    public sealed class MapObjectBuilderService : IMapObjectBuilderService, ISharedComponent, IWorkspaceExtension
    {
        private static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(MapObjectBuilderService));

        private readonly HashSet<IMapObjectProvider> m_subscribedProviders = new HashSet<IMapObjectProvider>();

        private IWorkspace m_workspace;

        public event EventHandler<InvalidatedEventArgs> Invalidated;

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            IsInUseChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsInUse => m_workspace != null;

        public event EventHandler IsInUseChanged;

        public IAsyncResult BeginQuery(MapObjectBuilderContext context, AsyncCallback callback, object state)
        {
            IList<IMapObjectProvider> providers = GetProviders(context);
            var task = Task.Factory.StartNew(s => Query(providers, context), state);
            if (callback != null)
            {
                task.ContinueWith(t => callback(t), TaskScheduler.Default);
            }
            return task;
        }

        public IList<IMapObject> EndQuery(IAsyncResult asyncResult)
        {
            return ((Task<IList<IMapObject>>)asyncResult).Result;
        }

        /// <summary>
        /// The providers to ask: those the query names, or the global ones when it names none, highest priority first.
        /// </summary>
        private IList<IMapObjectProvider> GetProviders(MapObjectBuilderContext context)
        {
            IEnumerable<IMapObjectProvider> providers = m_workspace?.Services.GetAll<IMapObjectProvider>() ?? new List<IMapObjectProvider>();
            lock (m_subscribedProviders)
            {
                foreach (IMapObjectProvider provider in providers.Where(p => m_subscribedProviders.Add(p)))
                {
                    provider.Invalidated += OnProviderInvalidated;
                }
            }
            return providers
                .Where(p => context.SpecificProviders.Count > 0 ? context.SpecificProviders.Contains(p.UniqueId) : p.IsGlobal)
                .OrderByDescending(p => p.Priority)
                .ToList();
        }

        private static IList<IMapObject> Query(IEnumerable<IMapObjectProvider> providers, MapObjectBuilderContext context)
        {
            var result = new List<IMapObject>();
            var ids = new HashSet<Guid>();
            foreach (IMapObjectProvider provider in providers)
            {
                IList<IMapObject> items;
                try
                {
                    items = provider.Query(context);
                }
                catch (Exception ex)
                {
                    s_logger.TraceError(ex, "The map object provider {0} failed", provider.UniqueId);
                    continue;
                }
                if (items != null)
                {
                    result.AddRange(items.Where(item => item != null && ids.Add(item.Guid)));
                }
            }
            return result;
        }

        private void OnProviderInvalidated(object sender, InvalidatedEventArgs e)
        {
            Invalidated?.Invoke(this, e);
        }
    }
}
