/*
 * Hosts a WPF map canvas and ties it to the workspace: proxy, services, map engine, bubble
 * manager, monitoring and layers. Initialize must run first; the engine's loaded and ready
 * callbacks then apply any pending view area, raise readiness and queue the loading of map
 * objects. Three pieces of shared state are keyed by each view's UniqueId: the selection list, the
 * dictionary of open tiles with their tile state, and the list of views whose events are hidden.
 * DisplayTile and DisplayNotification check these before asking the bubble manager for a bubble,
 * while CloseItem and SelectItems prune them and then refresh the displayed content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Net;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers.Visual;
using Lantedor.Platform.Maps.Layers.Visuals;
using Lantedor.Platform.Maps.Monitoring;
using Lantedor.Platform.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Microsoft.Win32;
using Point = System.Windows.Point;
using Key = System.Windows.Input.Key;
using Size = System.Windows.Size;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Maps.Logic.SmartClick;
using Lantedor.Platform.Common.Extensions;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Interaction logic for MapHost.xaml
    /// </summary>
    public partial class MapHost : UserControl, IMapHost, IMapInstance, Lantedor.Workspace.IWorkspaceExtension, IDisposable, IEventLauncherSynchronize
    {
        #region Event Handlers inside Constructor

        /// <summary>
        /// Subscribed in Initialize only when the builder service exists. Because
        /// UpdateInvalidationAsync is async void, an exception from it surfaces on the dispatcher
        /// rather than back at the service that raised the event.
        /// </summary>
        private void OnMapObjectBuilderServiceInvalidated(object sender, InvalidatedEventArgs e) => UpdateInvalidationAsync(e);

        private void OnMapEngineLoaded(object sender, EventArgs e)
        {
            // Caches the canvas's inner map control so later calls reach the same control the
            // engine drew into.
            MapControl = m_geographicMapCanvas.m_mapCtl;
            if (MapEngine != null)
            {
                m_maxZoomLevel = MapEngine.GetMaxZoomLevel();
            }
            // The pending view area is applied here for every engine except the type tested here;
            // for that type it stays pending until OnMapEngineReady applies it. It is cleared
            // after use so a later load does not apply it again.
            if (m_pendingViewArea.HasValue && !(MapEngine is IEsriEngine)) // It looks like we need to restore ViewArea again after Esri map is loaded
            {
                m_geographicMapCanvas.ViewArea = m_pendingViewArea.Value;
                ViewArea = m_pendingViewArea.Value;
                m_pendingViewArea = null;
            }
            m_isReady = true;
            m_isMapEngineLoaded = true;
            // MapEngineReady is raised only when this load was not a refresh of the current map.
            // The flag is reset afterwards so the next load raises the event again.
            if (!m_refreshCurrentMap)
            {
                MapEngineReady?.Invoke(this, EventArgs.Empty);
            }
            m_refreshCurrentMap = false;

            // False here only for engines that match this type test; for those engines
            // IsMapEngineReady stays false until OnMapEngineReady sets it.
            IsMapEngineReady = !(MapEngine is IBeNomadEngine);

            // Queued instead of called directly, so map objects load after this handler returns
            // and after the readiness flags above are set.
            Dispatcher.BeginInvoke((Action)(LoadMapObjects));
        }

        private void OnMapEngineMouseUp(object sender, MapMouseEventArgs e)
        {
            // Making sure only our items are being selected.
            List<KmlLayer> layersHit = new List<KmlLayer>();
            // Only KmlLayer layers take part, so a click on any other layer selects nothing.
            foreach (var layer in m_geographicMapCanvas.LayersManager.Layers.Where(x => x is KmlLayer))
            {
                if (layer is KmlLayer kmlLayer)
                {
                    var point = Mouse.GetPosition(this);
                    // Walks the layer's visual tree with the layer's own filter and records the
                    // layer when a hit visual implements IVisualIdentity. Continue keeps the walk
                    // going, so one layer can be added once per hit, which does not change the
                    // choice made below.
                    VisualTreeHelper.HitTest((Visual)layer, kmlLayer.HitTestFilter, result =>
                    {
                        if (result.VisualHit is IVisualIdentity)
                        {
                            layersHit.Add(layer as KmlLayer);
                        }

                        return HitTestResultBehavior.Continue;
                    }, new PointHitTestParameters(point));
                }
            }

            // Making sure we're selecting the top-most item.
            int zIndex = -1;
            KmlLayer targetSelection = null;
            foreach (var layer in layersHit)
            {
                int tempZIndex = Panel.GetZIndex(layer);
                if (zIndex < tempZIndex)
                {
                    targetSelection = layer;
                    zIndex = tempZIndex;
                }
            }

            // Only the chosen top layer runs its own hit test. Nothing happens when no layer
            // reported a hit.
            targetSelection?.PerformHitTest();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Called when the map engine is ready.
        /// We need to use this event rather than OnMapEngineLoaded
        /// because the BeNomad engine needs more time to initialize having it's own web server started.
        /// Offline local maps are important in this case.
        /// </summary>
        private void OnMapEngineReady(object sender, EventArgs e)
        {
            // The flag is set at once, while the view work is queued on the dispatcher so it runs
            // on the UI thread.
            IsMapEngineReady = true;

            this.Dispatcher.SafeBeginInvoke(() =>
            {
                // Applies the view area that OnMapEngineLoaded left pending for the engine type it
                // skipped.
                if (m_pendingViewArea.HasValue)
                {
                    m_geographicMapCanvas.ViewArea = m_pendingViewArea.Value;
                    ViewArea = m_pendingViewArea.Value;
                    m_pendingViewArea = null;
                }

                if (m_applyPreviousViewOnLoaded)
                {
                    // GetMap resolves a support-maps id to its map. It returns null when MapId is
                    // empty or no proxy is set, and that null is still passed on to
                    // ApplyPreviousView.
                    var map = this.GetMap(MapId);
                    this.ApplyPreviousView(map);
                }
            });
        }

        #endregion

        #region Private Methods

        private void OnIsLoadingChanged()
        {
            // The wait cursor goes on both the control and Mouse.OverrideCursor, so it shows
            // across the whole application while loading. Setting both to null restores normal
            // cursors.
            if (!IsLoading)
            {
                this.Cursor = null;
                Mouse.OverrideCursor = null;
            }
            else
            {
                this.Cursor = Cursors.Wait;
                Mouse.OverrideCursor = Cursors.Wait;
            }

            if (IsLoading)
            {
                // Entering a load clears both engine flags, so readiness must be reported again by
                // the engine callbacks before the map counts as ready.
                m_isMapEngineLoaded = false;
                IsMapEngineReady = false;
            }
        }

        #endregion
        #region Dependency Properties
        #region IsLoading

        private static void OnIsLoadingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MapHost)?.OnIsLoadingChanged();
        }

        #endregion IsLoading
        #endregion Dependency Properties
        #region Implementation of IWorkspaceExtension

        /// <summary>
        /// Initializes the implementer.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // Once disposed, the host ignores further initialization.
            if (m_disposed)
            {
                return;
            }
            // A direct cast, so a workspace that does not implement this IWorkspace throws
            // InvalidCastException before any state is set.
            m_workspace = (IWorkspace)workspace;
            m_proxy = m_workspace.Proxy;

            // Proxy can be replaced when switching sites.
            SubscribeProxy();

            // The feature check is made once here, and its result gates SmartClick.
            m_isStandardLicense = FeatureAvailabilityManager.Instance.IsAvailable(new[] { "39889E92-6622-44E2-B08D-3D7C3FC50D03" });

            // A map service that is already set is kept rather than replaced.
            if (m_mapService == null)
            {
                m_mapService = m_workspace.Services.Get<IMapService>();
            }

            // The timer is created with a 50 ms interval but is not started here.
            m_timer = new DispatcherTimer();
            m_timer.Tick += OnTimerTick;
            m_timer.Interval = TimeSpan.FromMilliseconds(50);

            m_mapObjectBuilderService = m_workspace.Services.Get<IMapObjectBuilderService>();

            // The builder service is optional, so the Invalidated handler is attached only when
            // the service exists.
            if (m_mapObjectBuilderService != null)
            {
                m_mapObjectBuilderService.Invalidated += OnMapObjectBuilderServiceInvalidated;
            }

            // The canvas must be initialized before SubscribeMapControl runs and before its
            // MapEngine is read below.
            m_geographicMapCanvas.Initialize(m_workspace);

            SubscribeMapControl();

            var mapEngine = m_geographicMapCanvas.MapEngine;
            // The host is ready now if the canvas already has an engine; otherwise
            // OnMapEngineLoaded sets m_isReady later.
            m_isReady = mapEngine != null;
            m_bubbleManager = new BubbleManager();
            m_bubbleManager.Initialize(m_workspace);
            SubscribeBubbleManager();

            // Monitoring gets the same workspace as the bubble manager and starts before layers
            // are added.
            m_mapMonitoring = new MapMonitoring();
            m_mapMonitoring.Initialize(m_workspace);

            StartMonitoring();

            AddLayers(); // Adding layers after the monitoring to avoid trigger conflicts
            // Layer manager events are subscribed only after the default layers exist, so adding
            // those layers raises no handler calls here.
            SubscribeLayersManager();
        }

        /// <summary>
        /// Applies the specified default view
        /// </summary>
        /// <param name="defaultView">The default view.</param>
        public void ApplyDefaultView(MapViewXml defaultView)
        {
            // Before the canvas exists, the default view is silently dropped.
            if (m_geographicMapCanvas != null)
            {
                m_geographicMapCanvas.ApplyDefaultView(defaultView);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Invalidates the field of view for all cameras.
        /// </summary>
        public void InvalidateFieldsOfView(List<IMapObjectView> shapesFilter = null)
        {
            // Keeps only ShapeItem views, so a filter of three views with one ShapeItem becomes a
            // list of one. A null filter stays null and is passed through unchanged.
            List<ShapeItem> specificItems = shapesFilter?.OfType<ShapeItem>().ToList();
            this.InvalidateFieldOfViews(specificItems);
        }

        /// <summary>
        /// Displays the specified entities according to the map view.
        /// </summary>
        /// <param name="entityId">The entity.</param>
        public void DisplayEntity(System.Guid entityId)
        {
            this.DisplayEntities(new List<Guid> { entityId });
        }

        /// <summary>
        /// Displays the specified entities according to the map view.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="displayInNewTask"></param>
        public void DisplayEntities(IList<Guid> entities, bool displayInNewTask = false)
        {
            // A null or empty list returns before any drag state is touched.
            if (entities == null || entities.Count == 0)
            {
                return;
            }

            try
            {
                // When OnBeginDrag returns true, nothing is displayed, but the finally block still
                // runs OnEndDrag.
                if (this.OnBeginDrag())
                {
                    return;
                }

                // Without the ChangeTileContext privilege the request is dropped without notice.
                if (!m_workspace.Privileges.HasPrivilege(Privilege.ChangeTileContext))
                {
                    // Cannot display entities, no privilege. Stop here.
                    return;
                }

                var pageService = m_workspace.Services.Get<IPageService>();
                if (pageService != null)
                {
                    // Loads the entities through the proxy before the page service displays them.
                    PrefetchHelper.PrefetchEntitiesStandard(m_workspace.Proxy, entities);

                    // For a new task, drag state is ended before the display call; the finally
                    // block calls OnEndDrag again on every path.
                    if (displayInNewTask)
                    {
                        OnEndDrag();
                    }

                    pageService.DisplayEntities(entities, true, displayInNewTask: displayInNewTask);
                }
            }
            finally
            {
                OnEndDrag();
            }
        }

        /// <summary>
        /// Draws the map as an image.
        /// </summary>
        public void DrawToImage(DrawingContext dc, Size size)
        {
            // Uses the host's current layout size; the requested size below is the output
            // rectangle.
            Size mapSize = new Size(ActualWidth, ActualHeight);
            if (mapSize.IsEmpty)
            {
                return;
            }

            // The VisualBrush paints the host's live visual into a rectangle of the requested size
            // at the origin. Its default Fill stretch can change the aspect ratio.
            VisualBrush brush = new VisualBrush(this);
            dc.DrawRectangle(brush, null, new Rect(new Point(), size));
        }

        /// <summary>
        /// Gets the scale factor of the map at the specified latitude.
        /// </summary>
        public double GetScaleFactor(double latitude)
        {
            // Returns NaN when no engine is loaded.
            return MapEngine?.GetScale(latitude) ?? Double.NaN;
        }

        /// <summary>
        /// Determines if the specified view holds a notification and we're mouse over it.
        /// </summary>
        public bool IsMouseOverNotification(IMapObjectView view)
        {
            return m_bubbleManager.IsMouseOverNotificationBubble(view);
        }

        /// <summary>
        /// Loads the default map.
        /// </summary>
        public void LoadDefaultSystemMap()
        {
            // Guid.Empty means no default system map was found, and MapId is then left unchanged.
            Guid firstMap = MapsHelper.GetDefaultSystemMap(m_proxy);
            if (firstMap != Guid.Empty)
            {
                this.MapId = firstMap;
            }
        }

        /// <summary>
        /// Loads the default map.
        /// </summary>
        public void LoadDefaultUserMap()
        {
            IBOUser user = m_proxy.EntityManager.CurrentUser;
            if (user != null)
            {
                // The user's default map id may refer to an area or directly to a map. When an
                // area resolves, its Map is used; otherwise the same id is looked up as a map. If
                // neither resolves, nothing changes.
                IBOArea defaultAreaMap = m_proxy.EntityManager.GetEntity<IBOArea>(user.DefaultMapId);
                IBOMap map = m_proxy.EntityManager.GetEntity<IBOMap>(defaultAreaMap?.Map ?? user.DefaultMapId);

                if (map != null)
                {
                    this.MapId = map.EntityGuid;
                }
            }
        }

        /// <summary>
        /// Invalidates the field of view for all cameras.
        /// </summary>
        public void InvalidateFieldOfViews(List<ShapeItem> shapesFilter = null)
        {
            var layerManager = this.LayerManager;
            if (layerManager != null)
            {
                var fovLayer = layerManager.GetLayer(DefaultMapLayers.FovId) as FieldOfViewLayer;
                // The cast gives null when the field-of-view layer is missing or has another type,
                // and then nothing is invalidated.
                fovLayer?.InvalidateFieldOfViews(shapesFilter);
            }
        }
        #endregion
        #region API

        /// <summary>
        /// Performs a drag'n'drop operation.
        /// </summary>
        /// <param name="dragSource">The drag source.</param>
        /// <param name="data">The data.</param>
        /// <param name="allowedEffects">The allowed effects.</param>
        /// <returns>The effect applied to the "drop" action.</returns>
        public DragDropEffects PerformDrag(DependencyObject dragSource, object data, DragDropEffects allowedEffects)
        {
            var now = DateTime.Now;
            // Debounces drags by wall-clock time. A drag within 300 ms of the last accepted one
            // returns None, and only accepted drags update m_lastDrag. For example, drags at 0 ms,
            // 200 ms and 350 ms give accepted, rejected and accepted. The rejected path returns
            // before the try block, so OnEndDrag does not run for it.
            if (m_lastDrag != DateTime.MinValue && now - m_lastDrag < TimeSpan.FromMilliseconds(300))
            {
                return DragDropEffects.None;
            }
            m_lastDrag = now;

            try
            {
                m_logger.TraceInformation("Dragging " + (data as DataObject).GetData(typeof (Guid)));
                if (this.OnBeginDrag())
                {
                    return DragDropEffects.None;
                }

                // DoDragDrop runs a modal loop and returns only once the drop completes or is
                // cancelled.
                return DragDrop.DoDragDrop(dragSource, data, allowedEffects);
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, so callers see DragDropEffects.None.
                m_logger.TraceError(exc, "Failed during drag'n'drop operation");
            }
            finally
            {
                this.OnEndDrag();
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Hides the tile and the notification associated with the specified view.
        /// </summary>
        /// <param name="view"></param>
        public void HideEvents(IMapObjectView view)
        {
            if (view != null)
            {
                // Only a plain notification is hidden. An alarm notification, or one whose view
                // has its links box open, stays visible, but the view is still recorded as hidden
                // below.
                if (HasNotification(view) && !HasAlarmNotification(view))
                {
                    var linkView = view as ILinksItem;
                    if (!(linkView?.IsLinksBoxOpen ?? false))
                    {
                        HideNotification(view);
                    }
                }

                // Deduplicates by UniqueId, so hiding the same view twice keeps a single entry.
                if (m_hiddenEventsItems.All(i => i.UniqueId != view.UniqueId))
                {
                    m_hiddenEventsItems.Add(view);
                }
            }
        }

        /// <summary>
        /// Brings back the tile and the notification associated with the specified view.
        /// </summary>
        /// <param name="view"></param>
        public void ShowEvents(IMapObjectView view)
        {
            if (view != null)
            {
                if (m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId))
                {
                    m_hiddenEventsItems.Remove(view);
                }

                // Refreshes bubbles and alarms so a tile or notification that was held back can
                // appear again.
                RefreshBubblesAndAlarms();
            }
        }

        /// <summary>
        /// Determines if the view has its events hidden.
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public bool AreEventsHidden(IMapObjectView view)
        {
            // A null view counts as not hidden.
            return view != null && m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId);
        }

        #endregion

        #region Private Methods(Notifications)

        /// <summary>
        /// Gets the given map entity.
        /// </summary>
        public IBOMap GetMap()
        {
            return GetMap(m_mapId);
        }

        /// <summary>
        /// Gets the specified map entity.
        /// </summary>
        /// <param name="apgOrMapId">The id of the map object.</param>
        /// <returns>The map instance.</returns>
        internal IBOMap GetMap(Guid apgOrMapId)
        {
            // An empty id or a missing proxy gives null.
            if (apgOrMapId == Guid.Empty || m_proxy == null) return null;
            var map = apgOrMapId;
            // The id may name a support-maps entity whose Map points to the actual map; otherwise
            // it is looked up as a map. The result is null when neither resolves.
            var supportMaps = m_proxy.EntityManager.GetEntity<IBOSupportMaps>(map);
            if (supportMaps != null)
            {
                map = supportMaps.Map;
            }
            return m_proxy.EntityManager.GetEntity<IBOMap>(map);
        }

        /// <summary>
        /// Closes the display tile for the specified item.
        /// </summary>
        /// <param name="item">The map item.</param>
        public void CloseItem(IMapObjectView item)
        {
            CloseItem(new List<IMapObjectView>() { item });
        }

        /// <summary>
        /// Closes display tiles for the specified items.
        /// </summary>
        /// <param name="items">The map item list.</param>
        public void CloseItem(IList<IMapObjectView> items)
        {
            // Detaches the items' bubbles first, then drops their monitoring entries.
            m_bubbleManager.Detach(items);

            // Iterates over a snapshot because entries are removed from the dictionary during the
            // loop.
            var monitoringItems = m_currentlyMonitoring.ToList();
            var removedItems = items.Select(v => v.UniqueId).ToList();

            foreach (var kvp in monitoringItems)
            {
                if (removedItems.Contains(kvp.Key))
                {
                    m_currentlyMonitoring.Remove(kvp.Key);
                }
            }

            // Refreshes displayed content before removing the items from the selection.
            RefreshDisplayedContent();
            RemoveSelection(items);
        }

        /// <summary>
        /// Programmatically sets the selection for the specified item.
        /// </summary>
        public void SelectItem(Lantedor.Mapping.Interface.IMapObjectView item)
        {
            // Only Left Ctrl keeps the other selected items; Right Ctrl is not checked.
            SelectItem(item, Keyboard.IsKeyDown(Key.LeftCtrl));
        }

        /// <summary>
        /// Programmatically sets the selection for the specified item.
        /// </summary>
        public void SelectItems(IList<Lantedor.Mapping.Interface.IMapObjectView> items)
        {
            // Replaces the whole selection with the given items.
            SelectItems(items, false);
        }

        /// <summary>
        /// Programmatically sets the selection for the specified item.
        /// </summary>
        public void SelectItem(Lantedor.Mapping.Interface.IMapObjectView item, bool keepOtherItems)
        {
            if (!keepOtherItems)
            {
                // Clears the selection unless this item is already the only selected one.
                if (!(m_currentlySelected.Count == 1 && null != m_currentlySelected.Find(x => x.UniqueId == item.Id)) )
                {
                    // A new item has been selected without pressing ctrl and it was not the only selected item. Clear current selection.
                    ClearSelection();
                }
            }

            SelectItems(new List<Lantedor.Mapping.Interface.IMapObjectView>() { item }, keepOtherItems);
        }

        /// <summary>
        /// Removes the fields from the map object.
        /// </summary>
        public void RemoveFields(IMapObjectView view)
        {
            if (view is Cluster)
            {
                // A cluster clears Fields on every item it contains; any other view clears them on
                // its MapObject.
                foreach (var item in (view as Cluster).Items)
                {
                    item.Fields = null;
                }
            }
            else 
            {
                view.MapObject.Fields = null;
            }
        }

        /// <summary>
        /// Programmatically sets the selection for the specified items.
        /// </summary>
        public void SelectItems(IList<Lantedor.Mapping.Interface.IMapObjectView> items, bool keepOtherItems)
        {
            if (!keepOtherItems && m_currentlySelected.Count > 0)
            {
                ClearSelection();
            }

            List<IMapObjectView> itemsToRemove = new List<IMapObjectView>();
            foreach (var item in items)
            {
                // Selection toggles by id. A new item is selected only if it is this platform's
                // IMapObjectView, while an item that is already selected is deselected and queued
                // for bubble and monitoring cleanup. For example, passing an already selected item
                // with keepOtherItems set removes it.
                if (m_currentlySelected.Find(x => x.UniqueId == item.Id) == null)
                {
                    var mapObjectView = item as IMapObjectView;
                    if (mapObjectView != null)
                    {
                        item.IsSelected = true;
                        m_currentlySelected.Add(mapObjectView);
                    }
                }
                else
                {
                    item.IsSelected = false;
                    m_currentlySelected.RemoveAll(x => x.UniqueId == item.Id);
                    var view = item as IMapObjectView;
                    if (view != null)
                    {
                        itemsToRemove.Add(view);
                    }
                }
            }

            // Bubbles and monitoring entries are cleaned up only when something was deselected.
            if (itemsToRemove.Count > 0)
            {
                m_bubbleManager.Detach(itemsToRemove);

                var monitoringItems = m_currentlyMonitoring.ToList();
                var removedItems = itemsToRemove.Select(v => v.UniqueId).ToList();

                foreach (var kvp in monitoringItems)
                {
                    if (removedItems.Contains(kvp.Key))
                    {
                        m_currentlyMonitoring.Remove(kvp.Key);
                    }
                }
            }

            // After refreshing, the selection is synchronized and its ids are raised through
            // SelectionChanged.
            RefreshDisplayedContent();
            var selection = this.SynchronizeSelection();
            this.SelectionChanged?.Invoke(this, new GuidsEventArgs { SelectedGuids = selection });
        }

        /// <summary>
        /// Opens a dialog when clicking on a specific position.
        /// </summary>
        /// <param name="coordinate"></param>
        public IEnumerable<Guid> SmartClick(Lantedor.Geometry.Coordinate coordinate)
        {
            // Returns an empty list unless the feature is available, an engine is loaded, the
            // coordinate maps to a pixel and the current map resolves.
            if (m_isStandardLicense)
            {
                if (MapEngine != null)
                {
                    var position = MapEngine.CoordinateToPixel(coordinate);
                    if (position.HasValue)
                    {
                        var smartClickPosition = new SmartClickPosition(position.Value.X, position.Value.Y);

                        var map = GetMap(m_mapId);

                        if (map != null)
                        {
                            // The handler receives every view on the map together with the clicked
                            // pixel position.
                            return SmartClickHandler.OnSmartClick(m_workspace, GetViews(), smartClickPosition, map, MapEngine);
                        }
                    }
                }
            }
            return new List<Guid>();
        }

        /// <summary>
        /// Determines if the specified map object has a notification associated to it.
        /// </summary>
        public bool HasNotification(IMapObjectView view)
        {
            return m_bubbleManager.HasNotification(view);
        }

        /// <summary>
        /// Determines if the specified map object has a tile bubble associated to it.
        /// </summary>
        public bool HasTile(IMapObjectView view)
        {
            return m_bubbleManager.HasTile(view);
        }

        /// <summary>
        /// Determines if the specified map object has a topmost notification associated to it.
        /// </summary>
        public bool HasTopMostNotification(IMapObjectView view)
        {
            return m_bubbleManager.HasTopMostNotification(view);
        }

        /// <summary>
        /// Determines if the specified map object has a topmost notification associated with a bubble.
        /// </summary>
        public bool HasAlarmNotification(IMapObjectView view)
        {
            return m_bubbleManager.HasAlarmNotification(view);
        }

        /// <summary>
        /// Displays a tile associated to the specified map item.
        /// </summary>
        public void DisplayTile(Lantedor.Mapping.Interface.IMapObjectView item)
        {
            // The content is built from the item's entity, as a click on an identity item builds it;
            // an item with no entity gets none, and the other overload then shows nothing.
            DisplayTile(item, item is IIdentityItem identityItem ? m_workspace.Services.Get<ITileContentBuilderService>()?.Build(identityItem.EntityId) : null);
        }

        /// <summary>
        /// Displays a tile associated to the specified map item.
        /// </summary>
        public void DisplayTile(Lantedor.Mapping.Interface.IMapObjectView item, ITileContentGroup content, bool force = false)
        {
            var mapObject = item as IMapObjectView;
            if (mapObject == null || content == null)
            {
                return;
            }

            // Unless forced, a view that already has an open tile, or whose events are hidden, is
            // skipped.
            if (m_currentlyMonitoring.ContainsKey(mapObject.UniqueId) && !force)
            {
                return;
            }

            if (m_hiddenEventsItems.Any(i => i.UniqueId == mapObject.UniqueId) && !force)
            {
                return;
            }

            var mapItem = item as MapItem;
            if (mapItem != null)
            {
                // A new tile replaces the view's notification and records its tile state under the
                // view's UniqueId, which later calls use to detect an open tile.
                if (!m_currentlyMonitoring.ContainsKey(mapObject.UniqueId))
                {
                    TileBubbleHost tileBubble = m_bubbleManager.AssignTileBubble(mapItem, m_viewboxContainer);
                    m_bubbleManager.DetachNotification(mapItem);
                    tileBubble.Attach(mapObject, this, content);
                    m_currentlyMonitoring.Add(mapObject.UniqueId, tileBubble.TileBox.State);
                    RefreshDisplayedContent();
                }
                else if (force)
                {
                    // When forced on a view that is already monitored, the tile is attached again
                    // without adding it to the dictionary a second time, because Dictionary.Add
                    // throws on a duplicate key.
                    TileBubbleHost tileBubble = m_bubbleManager.AssignTileBubble(mapItem, m_viewboxContainer);
                    m_bubbleManager.DetachNotification(mapItem);
                    tileBubble.Attach(mapObject, this, content);
                    RefreshDisplayedContent();
                }
            }
            else
            {
                // Tile-capable views that are not yet monitored get a tile without the
                // notification being detached.
                if (item is ITileMapObjectView tileMapObject && !m_currentlyMonitoring.ContainsKey(tileMapObject.UniqueId))
                {
                    TileBubbleHost tileBubble = m_bubbleManager.AssignTileBubble(mapObject, m_viewboxContainer);
                    tileBubble.Attach(tileMapObject, this, content);
                    m_currentlyMonitoring.Add(tileMapObject.UniqueId, tileBubble.TileBox.State);
                    RefreshDisplayedContent();
                }
                else if (item != null)
                {
                    TileBubbleHost tileBubble = m_bubbleManager.AssignTileBubble(mapObject, m_viewboxContainer);
                    tileBubble.Attach(mapObject, this, content);
                    m_currentlyMonitoring[mapObject.UniqueId] = tileBubble.TileBox.State;
                    RefreshDisplayedContent();
                }
            }
        }

        /// <summary>
        /// Displays a notification associated to the specified map item.
        /// </summary>
        public void DisplayNotification(IMapObjectView view, Guid id, bool force = false)
        {
            // A null view or an empty id is ignored.
            if (view == null || id == Guid.Empty)
            {
                return;
            }

            if (!force)
            {
                // Unless forced, no notification is shown over an open tile, over an existing
                // topmost notification or on a view with hidden events.
                if (m_currentlyMonitoring.ContainsKey(view.UniqueId) || this.HasTopMostNotification(view) || m_hiddenEventsItems.Any(i => i.UniqueId == view.UniqueId))
                {
                    return;
                }
            }

            // Assigning a notification bubble may return null, and then nothing is shown.
            var notificationBubble = m_bubbleManager.AssignNotificationBubble(view, m_viewboxContainer);
            if (notificationBubble != null)
            {
                // When attaching fails, both the bubble and the manager's record are detached so
                // no empty bubble stays on the map.
                if (!notificationBubble.Attach(view, id, this))
                {
                    notificationBubble.Detach();
                    m_bubbleManager.DetachNotification(view);
                }
            }
        }
        #endregion
    }
}
