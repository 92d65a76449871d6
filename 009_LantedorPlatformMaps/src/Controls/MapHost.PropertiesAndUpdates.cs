/*
 * The part of MapHost shown here registers its dependency properties and pushes live event updates
 * into the map object views. It also completes the asynchronous query for the map objects in the
 * visible area and reacts to workspace invalidations. A query result is checked against m_disposed
 * and the current map id, recorded with AddMapObjectsToList, then given to
 * m_mapItemsDisplayOptimizer together with the CreateViews, Clusterize and ShowViews callbacks.
 * Follow-up UI work is queued on the Dispatcher without being awaited. Invalidations handle added,
 * removed, invalidated and updated items in that order, sharing m_mapObjects and m_views under
 * locks. When clustered items in view change, they set RequestMonitoringUpdate and schedule a
 * delayed re-invalidation, and the next query completion consumes that flag.
 */
using GMap.NET;
using GMap.NET.WindowsPresentation;
using Lantedor.Directory.Proxy;
using Lantedor.Geometry;
using Lantedor.IntrusionDetection.Common;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Editor;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.Monitoring;
using Lantedor.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows;
using Lantedor.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Interaction logic for MapHost.xaml
    /// </summary>
    public partial class MapHost : UserControl, IMapHost, IMapInstance, Lantedor.Workspace.IWorkspaceExtension, IDisposable, IEventLauncherSynchronize
    {
        #region Properties
        /// <summary>
        /// Defaults to true when no value has been set.
        /// </summary>
        private static readonly DependencyProperty AllowLayersModificationProperty = DependencyProperty.Register("AllowLayersModification", typeof(bool), typeof(MapHost), new PropertyMetadata(true));

        /// <summary>
        /// The key stays private, so only this class can set DisplayedTileState, through SetValue
        /// with the key; each change runs OnPropertyDisplayedTileStateChanged.
        /// </summary>
        private static readonly DependencyPropertyKey DisplayedTileStatePropertyKey = DependencyProperty.RegisterReadOnly("DisplayedTileState", typeof(ITileState), typeof(MapHost), new PropertyMetadata(null, OnPropertyDisplayedTileStateChanged));

        /// <summary>
        /// Read-only like DisplayedTileState: it defaults to false, only this class can set it
        /// through the private key, and every change runs OnIsLoadingPropertyChanged.
        /// </summary>
        private static readonly DependencyPropertyKey IsLoadingPropertyKey = DependencyProperty.RegisterReadOnly("IsLoading", typeof(bool), typeof(MapHost), new PropertyMetadata(false, OnIsLoadingPropertyChanged));

        /// <summary>
        /// Identify which map will be rendered by the component.
        /// </summary>
        public static readonly DependencyProperty MapIdProperty = DependencyProperty.Register("MapId", typeof(Guid), typeof(MapHost), new PropertyMetadata(Guid.Empty, OnPropertyMapIdChanged, OnPropertyMapIdCoerceValue));

        /// <summary>
        /// Identify the zoom factor from which any new view will be rendered at its largest size.
        /// </summary>
        public static readonly DependencyProperty MaxZoomFactorProperty = DependencyProperty.Register("MaxZoomFactor", typeof(double), typeof(MapHost), new PropertyMetadata(10d));

        /// <summary>
        /// Identify the zoom factor from which any new view will be rendered at its smallest size.
        /// </summary>
        public static readonly DependencyProperty MinZoomFactorProperty = DependencyProperty.Register("MinZoomFactor", typeof(double), typeof(MapHost));
        
        /// <summary>
        /// The view area for the map.
        /// </summary>
        public static readonly DependencyProperty ViewAreaProperty = DependencyProperty.Register("ViewArea", typeof(LatLngRectangle), typeof(MapHost), new PropertyMetadata(default(LatLngRectangle), OnPropertyViewAreaChanged));

        /// <summary>
        /// Identify the selected items of the map.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(List<Guid>), typeof(MapHost), new PropertyMetadata(new List<Guid>(), OnPropertySelectedItemsChanged));

        /// <summary>
        /// Identify if the map is in monitoring mode.
        /// </summary>
        public static readonly DependencyProperty IsMonitoringProperty = DependencyProperty.Register("IsMonitoring", typeof(bool), typeof(MapHost), new PropertyMetadata(false, OnPropertyIsMonitoringChanged));

        /// <summary>
        /// Identify if the map is doing its clusters calculation.
        /// </summary>
        public static readonly DependencyProperty IsCalculatingItemsProperty = DependencyProperty.Register("IsCalculatingItems", typeof(bool), typeof(MapHost), new PropertyMetadata(false));

        /// <summary>
        /// Identify if <see cref="SmartClickToggleEnabled"/> is enabled.
        /// </summary>
        public static readonly DependencyProperty SmartClickToggleEnabledProperty = DependencyProperty.Register("SmartClickToggleEnabled", typeof(bool), typeof(MapHost), new PropertyMetadata(false, OnPropertySmartClickEnabledChanged));

        /// <summary>
        /// Identify if <see cref="SmartClickAvailable"/> is enabled.
        /// </summary>
        public static readonly DependencyProperty SmartClickAvailableProperty = DependencyProperty.Register("SmartClickAvailable", typeof(bool), typeof(MapHost), new PropertyMetadata(false));
        #endregion

        #region Update Views
        /// <summary>
        /// Updates the views.
        /// </summary>
        /// <param name="updates">The updates.</param>
        private void UpdateViews(IDictionary<EventUpdateData, IList<IMapObjectView>> updates)
        {
            // Each key is one event update and each value is the list of views that must show it,
            // so a single update is applied to every view in its list.
            foreach (var pair in updates)
            {
                var update = pair.Key;
                var views = pair.Value;

                // Pairs with a null update or a null view list are skipped rather than throwing.
                if (update != null && views != null)
                {
                    foreach (var view in views)
                    {
                        view.Update(update);
                    }
                }
            }
        }

        /// <summary>
        /// Deselects the view and stops tracking it as monitored, then removes it from the
        /// selection, so its tile content no longer appears.
        /// </summary>
        private void HideTileUpdateContent(IMapObjectView view)
        {
            view.IsSelected = false;
            if (m_currentlyMonitoring.ContainsKey(view.UniqueId))
            {
                m_currentlyMonitoring.Remove(view.UniqueId);
                // The displayed content is refreshed only when the monitored set actually shrank;
                // a view that was not monitored causes no refresh.
                RefreshDisplayedContent();
            }
            RemoveSelection(new List<IMapObjectView> { view });
        }

        #endregion Update Views

        #region Add/Remove/Update map objects (after query)
        /// <summary>
        /// Completes the query of the map objects that intersect with the current visible area of the map and displays them.
        /// </summary>
        public async void LoadMapObjects(IAsyncResult ar)
        {
            // Disposal can happen while the query or the awaits below are in progress, so
            // m_disposed is checked again after each step that can take time.
            if (m_disposed)
                return;
            // AsyncState carries the id of the map the query was started for. If MapId changed
            // from map A to map B in the meantime, the result for A is dropped. A state that is
            // not a Guid gives null and the result is accepted.
            var id = ar.AsyncState as Guid?;
            if (id != null && m_mapId != id)
                return;
            if (m_disposed)
                return;

            // Without a builder service nothing is loaded and IsCalculatingItems is not reset by
            // this method.
            var builderService = m_workspace.Services.Get<IMapObjectBuilderService>();
            if (builderService != null)
            {
                // Completes the query that was started with this same IAsyncResult; a null result
                // ends the method with no UI work queued.
                var items = builderService.EndQuery(ar);
                if (m_disposed)
                    return;

                if (items != null)
                {
                    // Monitoring is updated and entities prefetched before any views are built
                    // from the items.
                    UpdateMonitoring();
                    PrefetchAllMapEntities(items);

                    if (m_disposed)
                        return;

                    // The flag stays false if the optimizer throws, because the empty catch
                    // swallows every exception from adding and clustering.
                    bool needToReExpandClusters = false;
                    try
                    {
                        // The items are recorded before clustering, so later invalidations that
                        // look items up in m_mapObjects recognise them.
                        AddMapObjectsToList(items);

                        // ConfigureAwait(true) resumes on the captured context, so the checks and
                        // Dispatcher calls below continue on that context, as they did before the
                        // await.
                        needToReExpandClusters = await m_mapItemsDisplayOptimizer.AddAndClusterizeItems(items, CreateViews, Clusterize, ShowViews, EnableClustering, IsAtMaxZoomLevel, true).ConfigureAwait(continueOnCapturedContext: true);
                    }
                    catch { }

                    // Queued with BeginInvoke and not awaited, so this runs after the method has
                    // returned, which is why m_disposed is checked again inside it.
                    TaskEx.FireAndForget(Dispatcher.BeginInvoke(new Action(() =>
                    {                                
                        if (m_disposed)
                            return;

                        CheckControlsAvailability(items);
                        // The flag is set by the invalidation path; it is cleared before the
                        // filter update, so each request is served once.
                        if (RequestMonitoringUpdate)
                        {
                            RequestMonitoringUpdate = false;
                            UpdateEntityMonitorFilter();
                        }

                        // Pending zoom requests are served only once the engine has loaded a map.
                        // An entity request wins over a center request, and only the center
                        // request is cleared after use.
                        if (MapEngine != null && MapEngine.IsMapLoaded)
                        {
                            if (RequestedEntity.Key != Guid.Empty)
                            {
                                var key = RequestedEntity.Key;
                                var values = RequestedEntity.Value;

                                ZoomOnEntity(key, values);
                            }
                            else if (RequestedMapCenter != Coordinate.Empty)
                            {
                                ZoomOnLocation(RequestedMapCenter);
                                RequestedMapCenter = Coordinate.Empty;
                            }
                        }
                    })).Task);

                    // Bubbles and alarms are refreshed in a separate queued operation, after the
                    // view work queued above.
                    TaskEx.FireAndForget(Dispatcher.BeginInvoke(new Action(RefreshBubblesAndAlarms)).Task);

                    var act = new Action(() =>
                    {
                        try
                        {
                            // m_ignoreEvents is true only while ViewChanged subscribers run; the
                            // finally block resets it even when a subscriber throws.
                            m_ignoreEvents = true;
                            ViewChanged?.Invoke(this, EventArgs.Empty);
                        }
                        finally
                        {
                            m_ignoreEvents = false;
                        }
                    });
                    TaskEx.FireAndForget(Dispatcher.BeginInvoke(act).Task);

                    // When clusters need re-expanding, IsCalculatingItems is left as it is here
                    // instead of being set to false.
                    if (!needToReExpandClusters)
                    {
                        TaskEx.FireAndForget(Dispatcher.BeginInvoke(new Action(() => IsCalculatingItems = false)).Task);
                    }
                }
            }
        }

        /// <summary>
        /// Workspace returned invalidated items.
        /// </summary>
        private async void UpdateInvalidationAsync(InvalidatedEventArgs e)
        {
            // An empty SpecificProvider applies to every provider; any other value must be one of
            // SpecificProviders, or the whole invalidation is ignored.
            bool specificProvider = e.SpecificProvider == Guid.Empty || SpecificProviders.Contains(e.SpecificProvider);
            var map = GetMap(m_mapId);
            // Changes are processed only when the current map exists and its entity is impacted by
            // the invalidation.
            if (map != null && e.IsImpacted(map.EntityGuid) && specificProvider)
            {
                bool needToReexpandClusters = false;
                var addedItems = e.AddedItems;

                if (addedItems != null && addedItems.Count > 0)
                {
                    // Every added item is recorded, but views are created and clustered only for
                    // the items inside the current view.
                    var itemsToCreate = GetMapObjectsInView(addedItems);

                    // Any clusterable item in view makes the current clusters stale, so a delayed
                    // re-invalidation is requested at the end.
                    needToReexpandClusters = itemsToCreate.Exists(item => item.IsClusterable);

                    try
                    {
                        AddMapObjectsToList(addedItems);

                        // Unlike a query completion, clustering is not enabled here and the last
                        // argument is false; exceptions are swallowed the same way.
                        await m_mapItemsDisplayOptimizer.AddAndClusterizeItems(itemsToCreate, CreateViews, Clusterize, ShowViews,
                            false, IsAtMaxZoomLevel, false).ConfigureAwait(continueOnCapturedContext: true);
                    }
                    catch
                    {
                        needToReexpandClusters = true;
                    }

                    // Alarm notifications are refreshed at once only when no re-expansion is
                    // pending.
                    if (!needToReexpandClusters)
                        m_mapMonitoring?.UpdateAlarmsNotifications();
                }

                var removedItems = e.RemovedItems;
                if (removedItems != null && removedItems.Count > 0)
                {
                    // The |= keeps a true from the added items; removing any item that is in view
                    // also forces re-expansion.
                    needToReexpandClusters |= GetMapObjectsInView(removedItems).Any();
                    // Removal is queued on the Dispatcher and not awaited, so it can run after the
                    // invalidated items and updates below have been handled.
                    var act = new Action(() => Remove(removedItems));
                    TaskEx.FireAndForget(Dispatcher.BeginInvoke(act).Task);
                }

                var invalidatedItems = e.InvalidatedItems;
                if (invalidatedItems != null)
                {
                    var viewsToCreate = new List<IMapObject>();

                    // Only items already known in m_mapObjects are considered. Items that have a
                    // view are fully invalidated, and the others are collected so views can be
                    // created for them.
                    lock (m_mapObjects)
                    {
                        foreach (var item in invalidatedItems.Where(i => m_mapObjects.ContainsKey(i.Guid)))
                        {
                            var view = GetView(item.Guid);
                            if (view == null)
                                viewsToCreate.Add(item);
                            else
                                view.Invalidate(MapObjectValidFlags.All, true);
                        }
                    }

                    // Filtering to the view happens after the lock is released, so items outside
                    // the view get no view.
                    viewsToCreate = GetMapObjectsInView(viewsToCreate);
                    if (viewsToCreate.Any())
                    {
                        var actionView = new Action(() =>
                        {
                            CreateViews(viewsToCreate);

                            foreach (var item in viewsToCreate)
                            {
                                GetView(item.Guid)?.Invalidate(MapObjectValidFlags.All, true);
                            }
                        });
                        // Invoke is synchronous, unlike the other Dispatcher calls, so views for
                        // the invalidated items exist and are invalidated before the updates below
                        // are applied.
                        Dispatcher.Invoke(actionView);
                    }
                }

                var updates = e.Updates;
                if (updates != null)
                {
                    // Each update invalidates only its own flags on its view; updates whose view
                    // does not exist are ignored.
                    lock (m_views)
                    {
                        foreach (var update in updates)
                        {
                            GetView(update.Id)?.Invalidate(update.Flags, update.IsLocalUpdate);
                        }
                    }
                }

                // Sets the flag that the next query completion consumes, then re-invalidates the
                // map objects after m_invalidateClusteredItemsDelay, on the UI thread and without
                // being awaited.
                if (needToReexpandClusters)
                {
                    TaskEx.FireAndForget(Dispatcher.BeginInvoke(new Action(() =>
                    {
                        RequestMonitoringUpdate = true;
                        InvalidateMapObjects(m_invalidateClusteredItemsDelay);
                    })).Task);
                }
            }
        }
        #endregion
    }
}
