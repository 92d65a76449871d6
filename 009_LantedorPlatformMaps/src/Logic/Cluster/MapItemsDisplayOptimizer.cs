/*
 * Groups map objects into clusters on a background task, then applies the result to the canvas on
 * the UI dispatcher. AddAndClusterizeItems merges the incoming batch with the static objects and
 * runs ClusteringHandler.Clusterize over those whose layer panel is visible. Under a lock on the
 * shared view dictionary, it records which results are new and which existing views fall inside a
 * cluster. A queued dispatcher callback then shows unclustered views, asks the caller to create
 * views, repositions them, removes stale cluster views and links each clustered view to its
 * cluster view.
 */
using Lantedor.Collections.Generic;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Controls;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Lantedor.Platform.Maps.Logic.Cluster
{
    /// <summary>
    /// This class contains all the logic needed for the clustering items situations.
    /// </summary>
    public class MapItemsDisplayOptimizer : Disposable
    {
        /// <summary>
        /// Dictionary with the entities as key and the respective view as value
        /// </summary>
        private readonly Dictionary<Guid, IMapObjectView> m_views;

        /// <summary>
        /// Is the map canvas.
        /// </summary>
        private GeographicMapCanvas m_mapCanvas;

        /// <summary>
        /// Gets the corresponding Dispatcher.
        /// </summary>
        private Dispatcher Dispatcher => m_mapCanvas.Dispatcher;

        /// <summary>
        /// Is it possible to cancel ClusterItem lasting task.
        /// </summary>
        private CancellationTokenSource m_displayCancellationTokenSource;

        /// <summary>
        /// Keep a list of items that should not be clustered and always visible (e.g. used channel for PTZ swim lanes)
        /// </summary>
        private readonly List<IMapObject> m_staticMapObjects;

        /// <summary>
        /// Initializes a new instance of the MapItemsDisplayOptimizer class.
        /// </summary>
        /// <param name="mapCanvas">Is a map canvas</param>
        /// <param name="views">Dictionary that represents the available views</param>
        /// <param name="staticMapObjects">Static map objects that should not be clustered and always visible (e.g. used channel for PTZ swim lanes)</param>
        public MapItemsDisplayOptimizer(GeographicMapCanvas mapCanvas, Dictionary<Guid, IMapObjectView> views, List<IMapObject> staticMapObjects)
        {
            // The dictionary is held by reference, so views the caller adds through
            // createViewsAction are seen by the lookups here; it is also the object every method
            // locks on.
            m_views = views;
            m_mapCanvas = mapCanvas;
            // A null list becomes an empty one, so the later AddRange needs no null check.
            m_staticMapObjects = staticMapObjects ?? new List<IMapObject>();
        }

        /// <summary>
        /// Add and clusterize another batch of items. The clustering process is executed asynchronously, and the UI objects might get hidden.
        /// </summary>
        /// <param name="items">Items to cluster and display.</param>
        /// <param name="createViewsAction">Action to execute, letting the map canvas control creates the corresponding views.</param>
        /// <param name="clusterizeAction">Action to execute whenever a view is cluttered.</param>
        /// <param name="showViewsAction">Action to execute when a view in the viewing area must be shown.</param>
        /// <param name="isEnabled">Should the items be clustered.</param>
        /// <param name="isAtMaxZoomLevel">Is the canvas at maximum zoom level ? You should not cluster unless zoom level permits.</param>
        /// <param name="includesAllItems">Are the items current displayed on the map or are they just part of added batch</param>
        /// <returns>Task</returns>
        public async Task<bool> AddAndClusterizeItems(IList<IMapObject> items, Action<IList<IMapObject>> createViewsAction, Action<IMapObjectView, Lantedor.Platform.Maps.Items.Cluster> clusterizeAction, Action<IMapObjectView, IMapObject> showViewsAction, bool isEnabled, bool isAtMaxZoomLevel, bool includesAllItems = true)
        {
            // OnDispose clears the canvas, so after disposal every call returns false without
            // doing any work.
            if (m_mapCanvas == null)
            {
                return false;
            }


            // The current map is captured so the result can be discarded if the canvas switches to
            // another map while clustering runs.
            var clusterizingMap = m_mapCanvas.CurrentMap;

            // The HashSet drops objects that compare equal, so each object is clustered and shown
            // at most once.
            var itemsToClusterize = new HashSet<IMapObject>(items);
            if (includesAllItems)
            {
                // Static objects join only when the batch is the full item set; a partial batch
                // leaves them out.
                itemsToClusterize.AddRange(m_staticMapObjects);
            }

            // Compute clustered entities and inform UI elements.
            IEnumerable<IMapObject> clusteredObjects = itemsToClusterize;
            // A full refresh or a batch of more than 100 items cancels the earlier pass, while a
            // partial batch of, say, 20 items leaves it running. In every case the field is
            // replaced below, and a pass that was not cancelled here is cancelled along with the
            // new token.
            var previousTokenSource = m_displayCancellationTokenSource;
            if (includesAllItems || items.Count > 100)
            {
                previousTokenSource?.Cancel(false);
            }

            // Each call gets its own token, which both the clustering task and the dispatcher
            // callback check.
            m_displayCancellationTokenSource = new CancellationTokenSource();
            var cancelToken = m_displayCancellationTokenSource.Token;
            if (previousTokenSource != null && !previousTokenSource.IsCancellationRequested)
            {
                cancelToken.Register(() => previousTokenSource.Cancel(false));
            }

            // Clustering runs only when it is enabled, there is something to cluster, the layer
            // with this fixed identifier is visible and the canvas is below its maximum zoom.
            // Otherwise clusteredObjects stays the plain item set and every item is handled
            // individually.
            if (isEnabled && itemsToClusterize.Any() && m_mapCanvas.LayersManager?.GetLayer(new Guid("{6ED1310F-A602-4C29-92DB-34FA69FAB725}"))?.Visibility == Visibility.Visible && !isAtMaxZoomLevel)
            {
                // Clusterize gets only objects whose layer panel is visible. Its result may mix
                // single objects with MOCluster objects, which the loop below tells apart.
                clusteredObjects = await Task.Run(() => ClusteringHandler.Clusterize(Dispatcher, FilterItems(itemsToClusterize), m_mapCanvas.MapEngine, cancelToken));
            }

            // After the await the canvas may show another map; results computed for the old map
            // are dropped and false is returned.
            if (clusterizingMap != m_mapCanvas.CurrentMap)
            {
                return false;
            }


            // The following can take some times to compute, therefore it's better to use a copy of the current clusters state.
            var clusteredItems = new Dictionary<IMapObjectView, MOCluster>();
            // newItems holds results that have no view yet, and clustersToReposition holds every
            // cluster so its view moves to the cluster's position. A cluster without a view lands
            // in both lists.
            var newItems = new List<IMapObject>();
            var clustersToReposition = new List<IMapObject>();

            List<IMapObjectView> clusterToRemoveFromViews;
            lock (m_views)
            {
                // Cluster views that existed before this pass are recorded so they can be removed
                // once the new clusters are in place.
                clusterToRemoveFromViews = m_views.Values.Where(x => x is Lantedor.Platform.Maps.Items.Cluster).ToList();
                clusteredObjects.ForEach(x =>
                {
                    if (!m_views.ContainsKey(x.Guid))
                    {
                        newItems.Add(x);
                    }

                    if (x is MOCluster cluster)
                    {
                        clustersToReposition.Add(cluster);
                        foreach (var item in cluster.Items)
                        {
                            if (m_views.TryGetValue(item.Guid, out var result))
                            {
                                // Members that have a view are flagged as clustered now, before
                                // the UI pass, and mapped to their cluster; members without a view
                                // are skipped.
                                result.IsClustered = true;
                                clusteredItems.Add(result, cluster);
                            }
                        }
                    }
                });
            }
            // To avoid a deadlock, this will have to be done on another thread.
            // Will not work in UnitTests, because of the FireAndForget.
#pragma warning disable S4462 // Calls to "async" methods should not be blocking
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The callback runs later on the UI thread, so disposal or a map change may have
                // happened in between.
                if (m_mapCanvas == null)
                {
                    return;
                }
                // Might have been somehow cancelled earlier...
                if (!cancelToken.IsCancellationRequested && clusterizingMap == m_mapCanvas.CurrentMap)
                {
                    // Items whose Guid matches the UniqueId of a clustered view are left out of
                    // the show step.
                    var clusteredItemGuids = clusteredItems.Keys.Select(item => item.UniqueId);
                    // The view window from the map Canvas should not allow us to the map details zoom level
                    // while the cluster computation is running...
                    ShowViewAreaItems(itemsToClusterize.Where(item => !clusteredItemGuids.Contains(item.Guid)), showViewsAction);

                    // Let the map canvas control create new views
                    createViewsAction(newItems);
                    // Reposition views
                    RepositionViews(newItems);
                    // Clusters are repositioned after createViewsAction, so that views just
                    // created for new clusters are found in the dictionary.
                    RepositionViews(clustersToReposition);

                    lock (m_views)
                    {
                        // Old cluster views are removed only on a full refresh; a partial batch
                        // keeps the clusters already on the canvas.
                        if (includesAllItems)
                        {
                            foreach (var view in clusterToRemoveFromViews)
                            {
                                m_views.Remove(view.UniqueId);
                                // A null cluster tells the caller the view no longer belongs to a
                                // cluster, before it is taken off the canvas and disposed.
                                clusterizeAction?.Invoke(view, null);
                                m_mapCanvas.Remove(view);

                                if (view is IDisposable disposableView)
                                {
                                    disposableView.Dispose();
                                }
                            }
                        }

                        clusteredItems.ForEach(x =>
                        {
                            // The cluster view is looked up by the cluster's Guid after views were
                            // created; if there is none, null is passed on.
                            m_views.TryGetValue(x.Value.Guid, out IMapObjectView cluster);
                            clusterizeAction?.Invoke(x.Key, cluster as Lantedor.Platform.Maps.Items.Cluster);
                        });
                    }
                }
            })).Task.FireAndForget();
#pragma warning restore S4462 // Calls to "async" methods should not be blocking

            return true;
        }

        /// <summary>
        /// Filter items which belong to disabled layers from clustering computation.
        /// </summary>
        /// <param name="items">Source items.</param>
        /// <returns>Visible items only.</returns>
        private IList<IMapObject> FilterItems(IEnumerable<IMapObject> items)
        {
            var visibleItems = new List<IMapObject>();
            // Without a layers manager no item passes, so clustering receives an empty list.
            if (m_mapCanvas.LayersManager != null)
            {
                foreach (var item in items)
                {
                    var layer = m_mapCanvas.LayersManager.GetLayer(item.LayerId);
                    // Only the layer panel's visibility counts; an item whose layer is unknown or
                    // whose panel is not Visible is excluded.
                    if (layer?.Panel?.Visibility == Visibility.Visible)
                    {
                        visibleItems.Add(item);
                    }
                }
            }
            return visibleItems;
        }

        /// <summary>
        /// Make views reposition for given items, so they recalculate their coordinates etc.
        /// </summary>
        /// <param name="items">The items whose views to reposition.</param>
        private void RepositionViews(IEnumerable<IMapObject> items)
        {
            // Without a map engine nothing is repositioned.
            if (m_mapCanvas.MapEngine != null)
            {
                var repositionViews = new List<IMapObjectView>(items.Count());
                lock (m_views)
                {
                    foreach (var item in items)
                    {
                        // Views are gathered under the lock but repositioned after it is released;
                        // objects without a view are skipped.
                        if (m_views.TryGetValue(item.Guid, out var view))
                        {
                            repositionViews.Add(view);
                        }
                    }
                }

                m_mapCanvas.Reposition(repositionViews, false);
            }
        }

        /// <summary>
        /// Returns which of the cluster items are in the viewing area of the map canvas and should be updated.
        /// </summary>
        /// <param name="items">The view items.</param>
        /// <param name="showViewsAction">Action to execute when a view in the viewing area must be shown.</param>
        /// <returns>True when a view has changed visibility, False otherwise.</returns>
        private bool ShowViewAreaItems(IEnumerable<IMapObject> items, Action<IMapObjectView, IMapObject> showViewsAction)
        {
            var somethingHasBecomeVisible = false;
            lock (m_views)
            {
                items.ForEach(x =>
                {
                    if (m_views.TryGetValue(x.Guid, out IMapObjectView view))
                    {
                        // Every item passed here that has a view is marked as unclustered, whether
                        // or not it lies in the view area.
                        view.IsClustered = false;

                        // showViewsAction runs only for views inside the view area that are not
                        // yet Visible, while ApplyVisibility runs for every view found.
                        if (view.InViewArea && view.Visibility != Visibility.Visible)
                        {
                            somethingHasBecomeVisible = true;
                            showViewsAction(view, x);
                        }
                        view.ApplyVisibility();
                    }
                });
            }

            return somethingHasBecomeVisible;
        }

        /// <summary>
        /// Actual dispose logic.
        /// </summary>
        protected override void OnDispose()
        {
            // Clearing the canvas makes pending callbacks and later calls return early; the view
            // dictionary and the static list are not cleared.
            m_mapCanvas = null;
            base.OnDispose();
        }
    }
}
