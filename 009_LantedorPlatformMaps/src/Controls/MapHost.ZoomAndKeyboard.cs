/*
 * Handles zooming, selection, tiles, keyboard shortcuts, bubble restoration and layer loading for
 * the map control. FindAndZoomOnEntity resolves an entity to an area and stores the request in
 * RequestedEntity. It then either calls ZoomOnEntity on the current map or only switches MapId.
 * ZoomOnView does its work on the dispatcher: it selects the view, fits or centers the map, builds
 * a tile from event fields or the entity id, and clears RequestedEntity at the end. Map object
 * queries are throttled through a DispatcherTimer. Remembered bubbles are rebuilt per map from the
 * bubble manager's keepers. Plug-in layers are cached per builder so they can be re-added or
 * removed as the map context changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Monitoring;
using IMapLayer = Lantedor.Mapping.Interface.Layers.IMapLayer;

namespace Lantedor.Platform.Maps.Controls
{
    public partial class MapHost
    {
        /// <summary>
        /// Zooms on a map object view by setting a map area or a zoom level and centering the map.
        /// </summary>
        /// <param name="view">The view to be centered</param>
        /// <param name="fields">Holds data contextual to the zooming</param>
        /// <param name="displayTile">true if a tile should be displayed at the view, false otherwise</param>
        public void ZoomOnView(IMapObjectView view, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields, bool displayTile)
        {
            // All the work is wrapped in this delegate and queued with Dispatcher.BeginInvoke at
            // the end, so ZoomOnView returns before any selection, zoom or tile happens.
            // Everything then runs later on the control's dispatcher thread, and callers cannot
            // rely on the map having moved when the call returns.
            Action action = () =>
            {
                var map = GetMap(MapId);
                if (map != null)
                {
                    // A non-empty RequestedEntity key marks a request stored by
                    // FindAndZoomOnEntity. Only then is the previous selection cleared and this
                    // view forcibly selected, initialized onto the canvas if it has no engine yet,
                    // and, for a Macro, shown.
                    if (RequestedEntity.Key != Guid.Empty)
                    {
                        ClearSelection();
                        if (view != null)
                        {
                            view.IsSelected = true;
                            m_currentlySelected.Add(view);

                            if (view.MapEngine == null)
                            {
                                // Items which were not displayed must be Initialized and added to the MapCanvas
                                view.Initialize(m_workspace, this);
                            }

                            if (view is Macro)
                            {
                                (view as Macro).ShowContent();
                            }
                        }
                    }

                    // Map items are zoomed by fitting a view area around them rather than by
                    // setting a zoom level. The box starts as the single point at the item's
                    // latitude and longitude.
                    if (view is MapItem)
                    {
                        var mapItem = view as MapItem;
                        double north = mapItem.Latitude;
                        double south = mapItem.Latitude;
                        double west = mapItem.Longitude;
                        double east = mapItem.Longitude;

                        if (view is ShapeItem || view is ShapedEntityItem)
                        {
                            // For shapes, a point's Y is latitude and X is longitude. North and
                            // south are therefore the highest and lowest Y, and west and east the
                            // lowest and highest X. With null or empty points the box stays a
                            // single point.
                            var points = view is ShapeItem ? (view as ShapeItem).Points : (view as ShapedEntityItem).Points;
                            if (points != null && points.Any())
                            {
                                north = points.Max(p => p.Y);
                                south = points.Min(p => p.Y);
                                west = points.Min(p => p.X);
                                east = points.Max(p => p.X);
                            }
                        }
                        else
                        {
                            // Other items are boxed by their relative size centered on the item,
                            // and a NaN height or width leaves that axis collapsed to the item's
                            // coordinate. Example: latitude 45 with height 0.2 gives north 45.1
                            // and south 44.9.
                            double height = mapItem.RelativeHeight;
                            if (!double.IsNaN(height))
                            {
                                north = mapItem.Latitude + height / 2;
                                south = mapItem.Latitude - height / 2;
                            }

                            double width = mapItem.RelativeWidth;
                            if (!double.IsNaN(width))
                            {
                                west = mapItem.Longitude - width / 2;
                                east = mapItem.Longitude + width / 2;
                            }
                        }

                        // The longitude sides are pushed out by the span times
                        // m_viewAreaZoomRatio. Example: west 10, east 12 and a ratio of 0.25 give
                        // a span of 2, so west becomes 9.5 and east 12.5. A single-point box has a
                        // zero span and gets no margin.
                        double longitudeSpan = east - west;
                        double latitudeSpan = north - south;
                        west -= longitudeSpan * m_viewAreaZoomRatio;
                        east += longitudeSpan * m_viewAreaZoomRatio;
                        north += latitudeSpan * m_viewAreaZoomRatio;
                        south -= latitudeSpan * m_viewAreaZoomRatio;

                        // The rectangle takes its bounds in the order north, west, south, east.
                        // The area is applied only when the geographic canvas exists.
                        var viewArea = new Lantedor.Mapping.Interface.LatLngRectangle(north, west, south, east);
                        if (m_geographicMapCanvas != null)
                        {
                            m_geographicMapCanvas.ViewArea = viewArea;
                        }
                    }
                    else if (view != null)
                    {
                        // Views that are not map items are zoomed by level and then centered on
                        // their location. One specific provider gets a fixed level. Any other
                        // non-empty provider gets MaxZoom minus 5 (MaxZoom 19 gives 14), and an
                        // empty provider gets MaxZoom itself.
                        // A null view is neither zoomed nor centered.
                        if (map.ProviderId == new Guid("{aef66392-87a1-4f8b-a281-ab12691fb8ee}"))
                        {
                            m_geographicMapCanvas.ZoomLevel = 1.4280498027801514;
                        }
                        else
                        {
                            m_geographicMapCanvas.ZoomLevel = map.ProviderId != Guid.Empty ? map.MaxZoom - 5 : map.MaxZoom;
                        }

                        Center = new Coordinate(view.Location.Latitude, view.Location.Longitude);
                    }

                    var eventService = m_workspace.Services.Get<Lantedor.Sentinel.Common.Interfaces.Services.IEventService>();
                    // The event path needs fields, the event service and a view. When fields are
                    // given but the event has no alarm guid and its type cannot be shown in a
                    // tile, nothing more happens here. The else branch only runs when fields or
                    // the event service is missing.
                    if (fields != null && eventService != null && view != null)
                    {
                        var eventType = fields.GetValueOrDefault<EventType>("EventType");
                        var subType = fields.GetValueOrDefault<int>("EventSubType");
                        var alarmGuid = fields.GetValueOrDefault<Guid>("AlarmGuid");
                        if (alarmGuid != Guid.Empty || eventService.CanBeDisplayedInTile(new EventTypeData(eventType, subType)))
                        {
                            // Selection is skipped when the view is already among the currently
                            // selected ones, so a second zoom does not select it twice.
                            if (m_currentlySelected.Find(x => x.UniqueId == view.Id) == null)
                            {
                                SelectItem(view);
                            }

                            if (displayTile)
                            {
                                var tileContentService = m_workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITileContentBuilderService>();
                                if (tileContentService != null)
                                {
                                    // With both a timestamp and a camera present, the camera key
                                    // is removed from the caller's own collection before the tile
                                    // is built. The removal is therefore also visible to the
                                    // caller.
                                    if (fields.Contains("EventTimestamp") && fields.Contains("CameraGuid"))
                                    {
                                        fields.Remove("CameraGuid");
                                    }

                                    var tileContentGroup = tileContentService.Build(fields);
                                    if (tileContentGroup != null)
                                    {
                                        DisplayTile(view, tileContentGroup, true);

                                        // The first video content that is not file-based video is
                                        // picked. Playback is moved to the event time only when a
                                        // timestamp is present.
                                        var videoContent = tileContentGroup.Contents?.FirstOrDefault(c => c is Lantedor.Synergis.Common.Interfaces.Tiles.IVideoContent && !(c is Lantedor.Synergis.Common.Interfaces.Tiles.IVideoFileContent)) as Lantedor.Synergis.Common.Interfaces.Tiles.IVideoContent;
                                        if (videoContent != null && fields.Contains("EventTimestamp"))
                                        {
                                            // The stored timestamp must be a boxed DateTime; any
                                            // other stored type makes this unboxing cast throw.
                                            videoContent.ApplyPlayback((DateTime)fields["EventTimestamp"]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (view != null)
                    {
                        // Without event data the view is selected if it is not already, and a
                        // Macro also has its content shown.
                        if (m_currentlySelected.Find(x => x.UniqueId == view.Id) == null)
                        {
                            SelectItem(view);
                            if (view is Macro)
                            {
                                (view as Macro).ShowContent();
                            }
                        }

                        if (view is IIdentityItem && displayTile)
                        {
                            // Alarms and alarm shapes hand the click handling to
                            // AlarmSupportHelper with the entity id and current alarm state. Other
                            // identity items get a tile built from their entity id alone.
                            if (view is Alarm || (view is ShapeItem && ((ShapeItem)view).IsAlarmShape))
                            {
                                AlarmSupportHelper.HandleAlarmSingleClick(view as MapItem, m_workspace, (view as IIdentityItem).EntityId, (view as IAlarmSupport).AlarmState);
                            }
                            else
                            {
                                var tileContentService = m_workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITileContentBuilderService>();
                                if (tileContentService != null)
                                {
                                    var tileContentGroup = tileContentService.Build((view as IIdentityItem).EntityId);
                                    if (tileContentGroup != null)
                                    {
                                        DisplayTile(view, tileContentGroup, true);
                                    }
                                }
                            }
                        }
                    }

                    if (view != null)
                    {
                        // The pending request is reset once a view has been handled, so a later
                        // ZoomOnView no longer clears the selection. A null view leaves the
                        // request in place.
                        RequestedEntity = new KeyValuePair<Guid, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection>(Guid.Empty, null);
                    }
                }
            };

            Dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Zooms In on the center of the map.
        /// </summary>
        public void ZoomIn()
        {
            m_geographicMapCanvas.ZoomIn();
        }

        /// <summary>
        /// Zooms out on the center of the map.
        /// </summary>
        public void ZoomOut()
        {
            m_geographicMapCanvas.ZoomOut();
        }

        /// <summary>
        /// Finds an entity, zooms on it and displays its tile on its first associated item map.
        /// </summary>
        /// <param name="entityId">Identifier of the entity</param>
        /// <param name="fields">Holds data contextual to the zooming</param>
        /// <param name="changeMapAutomatically">true to replace the map displayed by the map displaying the entity</param>
        public void FindAndZoomOnEntity(Guid entityId, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection fields, bool changeMapAutomatically)
        {
            // Nothing happens when the proxy, its entity manager or the map service is missing, or
            // when the entity id is unknown.
            if (m_proxy != null && m_proxy.EntityManager != null && m_mapService != null)
            {
                var entity = m_proxy.EntityManager.GetEntity<IBOEntity>(entityId);
                if (entity != null)
                {
                    // Alarms take a separate path. Everything else is resolved to an area that
                    // contains the entity.
                    if (entity is IBOAlarm)
                    {
                        FindAndZoomOnAlarm(entity as IBOAlarm, fields, changeMapAutomatically);
                    }
                    else //BOEntity or BOArea
                    {
                        IBOEntity selectedInArea;
                        // Without automatic map change, the map service's SelectAreaFromEntity
                        // picks the area. Otherwise the first area from GetAreasFromEntity is
                        // used, and no area at all ends the call.
                        if (!changeMapAutomatically)
                        {
                            selectedInArea = m_mapService.SelectAreaFromEntity(entityId);
                        }
                        else
                        {
                            selectedInArea = m_mapService.GetAreasFromEntity(entityId).FirstOrDefault();
                        }

                        if (selectedInArea != null)
                        {
                            // The request is stored before either branch, so ZoomOnView sees a
                            // non-empty key and clears the old selection.
                            RequestedEntity = new KeyValuePair<Guid, Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection>(entityId, fields);

                            var map = GetMap(MapId);
                            // When the current map's entity is the chosen area, the zoom happens
                            // right away. Otherwise only MapId is switched here, and the request
                            // stays in RequestedEntity.
                            if (map != null && map.EntityGuid == selectedInArea.EntityGuid)
                            {
                                //The entity we search belongs to the current map area
                                ZoomOnEntity(entityId, fields);
                            }
                            else
                            {
                                MapId = selectedInArea.EntityGuid;
                            }
                        }
                    }
                }
            }
        }

        public void RefreshBubblesAndAlarms()
        {
            //we need to refresh the bubbles pixel location AND THEN update alarms
            RefreshBubbles();
            // Alarm notifications are updated only when map monitoring exists.
            if (m_mapMonitoring != null)
            {
                m_mapMonitoring.UpdateAlarmsNotifications();
            }

            // Remembered tile bubbles are restored last, after pixel positions and alarms are up
            // to date.
            RefreshTileBubbles();
        }

        public void RefreshBubbles()
        {
            if (m_bubbleManager != null)
            {
                m_bubbleManager.RefreshBubbles();
            }
        }

        /// <summary>
        /// Responds to a single right click on the map
        /// </summary>
        /// <param name="e">Contains information about the event</param>
        /// <remarks>
        /// Occurs when a user clicks with the right mouse button on a map when QuickActionListEnabled or m_pendingClickType is 
        /// modified
        /// </remarks>
        public void OnMouseRightClick(MouseButtonEventArgs e)
        {
            // The normal right-button-up handling runs first, then the single right click logic.
            // Marking the event handled stops the routed event from also reaching parent elements.
            OnMouseRightButtonUp(e);

            HandleSingleRightClick();

            e.Handled = true;
        }

        public IMapObjectView GetView(Guid id)
        {
            IMapObjectView view;
            // Every access to m_views in these methods locks it. An unknown id leaves view at its
            // default, so null is returned.
            lock (m_views)
            {
                m_views.TryGetValue(id, out view);
            }

            return view;
        }

        public IList<IMapObjectView> GetViews()
        {
            lock (m_views)
            {
                // A copy of the values is returned, so callers can enumerate without holding the
                // lock and are not affected by later changes to m_views.
                return new List<IMapObjectView>(m_views.Values);
            }
        }

        /// <summary>
        /// Throttles map object queries: calls arriving within the delay of the last scheduled one
        /// are folded into one timer tick, and later calls query at once.
        /// </summary>
        protected void InvalidateMapObjects(TimeSpan? invalidateDelay = null)
        {
            // Nothing is queried without a map engine or while the map is panning.
            if (MapEngine == null || MapEngine.IsPanning)
            {
                return;
            }

            // Environment.TickCount is in milliseconds. The delay defaults to m_invalidateDelay
            // when no delay is passed.
            var current = Environment.TickCount;
            var delay = invalidateDelay ?? m_invalidateDelay;

            // Example: with a 200 ms delay, a last tick of 1000 and a current tick of 1100, the
            // gap of 100 is below 200. A timer is scheduled and the last tick becomes 1100. At
            // 1400 the gap of 300 would query immediately.
            if (current - m_lastInvalidateTick < delay.TotalMilliseconds)
            {
                // A timer that is already running covers this call, so nothing more is scheduled.
                if (m_invalidateTimer != null && m_invalidateTimer.IsEnabled)
                {
                    return;
                }

                if (m_invalidateTimer == null)
                {
                    // This DispatcherTimer constructor starts the timer. The Stop and Start below
                    // then restart the countdown from now for both new and reused timers.
                    m_invalidateTimer = new DispatcherTimer(delay, DispatcherPriority.Normal, OnTimerInvalidateTick, Dispatcher.CurrentDispatcher);
                }
                else
                {
                    m_invalidateTimer.Interval = delay;
                }

                m_invalidateTimer.Stop();
                m_invalidateTimer.Start();
                m_lastInvalidateTick = current;
            }
            else
            {
                // Enough time has passed, so the query runs immediately and the control is flagged
                // as calculating items.
                IsCalculatingItems = true;
                Query();
            }
        }

        /// <summary>
        /// Returns null so that no AutomationPeer is created.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }

        /// <summary>
        /// When the control modifier key is pressed, show the notification for all the label entity
        /// items (nvr, camera, doors, area, etc)
        /// </summary>
        /// <param name="e">Key event argument</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The modifier state is used only for the diagnostic shortcut. The label display
            // checks the left Alt and left Ctrl keys directly.
            ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
            //Alt + Ctrl
            if (e.KeyboardDevice.IsKeyDown(Key.LeftAlt) &&
                e.KeyboardDevice.IsKeyDown(Key.LeftCtrl))
            {
                // The empty-list guard keeps key auto-repeat from adding labels again while they
                // are already shown.
                if (m_currentlyDisplayingNameNotifications.Count == 0)
                {
                    // We limit the name notifications display to maps with less than a certain number of items.
                    List<MapItem> items = this.GetViews().OfType<MapItem>().ToList();

                    // Labels are shown only when at most 100 items are visible. Above that, no
                    // label appears but the key is still marked handled.
                    if (items.Count(item => item.IsVisible) <= 100)
                    {
                        m_currentlyDisplayingNameNotifications.Clear();

                        foreach (MapItem item in items)
                        {
                            if (item.IsVisible)
                            {
                                // Only entity map items, shapes and image items carry an entity
                                // id. Other items get Guid.Empty and are skipped.
                                Guid id = item is EntityMapItem ? (item as EntityMapItem).EntityId
                                        : item is ShapeItem ? (item as ShapeItem).EntityId
                                        : item is ImageItem ? (item as ImageItem).EntityId
                                        : Guid.Empty;

                                if (id != Guid.Empty)
                                {
                                    IBOEntity entity = m_proxy.EntityManager.GetEntity<IBOEntity>(id);

                                    // Items that already have a topmost notification are skipped.
                                    // The list records only the labels shown here, so OnKeyUp
                                    // hides exactly those.
                                    if (entity != null && !HasTopMostNotification(item))
                                    {
                                        TextBlock textBlock = new TextBlock()
                                        {
                                            Text = entity.Name,
                                            Foreground = Brushes.White,
                                            Margin = new Thickness(4),
                                        };

                                        // Not cancellable, not covering all screen.
                                        DisplayContent(item, textBlock);
                                        m_currentlyDisplayingNameNotifications.Add(item);
                                    }
                                }
                            }
                        }
                    }

                    e.Handled = true;
                }
            }
            else if (modifiers == (ModifierKeys.Control | ModifierKeys.Shift) && e.Key == Key.A && m_diagnostic.Visibility != Visibility.Visible)
            {
                // Exactly Ctrl+Shift with A opens the diagnostic panel when it is not already
                // visible. Any key release collapses it again in OnKeyUp.
                m_diagnostic.Initialize(m_workspace, this);
                m_diagnostic.Visibility = Visibility.Visible;
                e.Handled = true;
            }

            // When the smart click toggle is off, smart click mode follows a held Shift key. The
            // mode stays off during locate-me mode or while left Ctrl is down.
            if (!SmartClickToggleEnabled)
            {
                IsInSmartClickMode = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    && !IsLocateMeMode
                    && !Keyboard.IsKeyDown(Key.LeftCtrl);
            }

            // Only keys not handled above are forwarded to the geographic canvas.
            if (!e.Handled)
            {
                // We have to set the focus on the geographical canvas to catch CTRL+C and CTRL+V
                if ((m_bubbleManager?.TileBubbles?.Count == 0) || Keyboard.Modifiers == ModifierKeys.Control)
                {
                    // If the bubble manager or its TileBubbles is null, the null-propagating
                    // comparison is false. In that case only a Ctrl-only press is forwarded.
                    m_geographicMapCanvas.OnExternalKeyDown(e);
                }
            }
        }

        /// <summary>
        /// When the control modifiery key is released, hide the notification for all the
        /// label entity displayed previously.
        /// </summary>
        /// <param name="e">Key event argument</param>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Key events arriving after disposal are ignored.
            if (m_disposed)
            {
                return;
            }

            // Any key release collapses the diagnostic panel, whatever key was pressed.
            m_diagnostic.Visibility = Visibility.Collapsed;

            // Hide the name notifications on key up.
            if (m_currentlyDisplayingNameNotifications.Count > 0)
            {
                // The labels recorded in OnPreviewKeyDown are hidden. The list is then cleared so
                // the next Ctrl+Alt press shows them again.
                foreach (IMapObjectView item in m_currentlyDisplayingNameNotifications)
                {
                    HideNotification(item);
                }

                m_currentlyDisplayingNameNotifications.Clear();
            }

            base.OnKeyUp(e);

            // Only the held-Shift smart click mode is cleared here. The toggle mode keeps its
            // state on key up.
            if (!SmartClickToggleEnabled && IsInSmartClickMode)
            {
                IsInSmartClickMode = false;
            }
        }

        /// <summary>
        /// Occurs when a mouse button is released.
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">Describes the event and the state of the mouse buttons</param>
        protected void OnDesignerSurfacePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            //set the cursor mode to the arrow by default when click on the map
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Removes the given items from the current selection, ignoring items that are not
        /// selected.
        /// </summary>
        private void RemoveSelection(IList<IMapObjectView> items)
        {
            bool selectionChanged = false;

            items.ForEach(item =>
            {
                if (m_currentlySelected.Contains(item))
                {
                    m_currentlySelected.Remove(item);
                    selectionChanged = true;
                }
            });

            // The selection is synchronized even when nothing was removed. SelectionChanged is
            // raised only if at least one item was actually removed.
            var selectedGuids = SynchronizeSelection();

            if (selectionChanged)
            {
                SelectionChanged?.Invoke(this, new GuidsEventArgs() { SelectedGuids = selectedGuids });
            }
        }

        private void ZoomOnLocation(Coordinate location)
        {
            var map = GetMap(MapId);
            if (map != null)
            {
                // Zooms 10 levels below the maximum for maps with a provider (MaxZoom 18 gives 8)
                // and to the maximum for maps without one, then centers on the location.
                m_geographicMapCanvas.ZoomLevel = map.ProviderId != Guid.Empty ? map.MaxZoom - 10 : map.MaxZoom;
                Center = location;
            }
        }

        /// <summary>
        /// Loads the map objects of the map.
        /// </summary>
        private void LoadMapObjects()
        {
            // Views are repositioned first, then a throttled query is requested. Nothing happens
            // before the control is ready or while the canvas or engine is missing.
            if (m_isReady && m_geographicMapCanvas != null && MapEngine != null)
            {
                RepositionViews(MapEngine.IsPanning);

                InvalidateMapObjects();
            }
        }

        /// <summary>
        /// Loads the map objects when the view changes.
        /// </summary>
        private void LoadMapObjectsOnViewChanged()
        {
            LoadMapObjects();
        }

        private void RefreshTileBubbles()
        {
            // A snapshot of the current views is taken once and used to match remembered bubbles
            // by id.
            IList<Platform.Interfaces.Maps.IMapObjectView> _views = this.GetViews();

            if (m_bubbleManager?.BubbleKeeper != null && m_bubbleManager.BubbleKeeper.Count > 0)
            {
                // Keepers are copied to a list before looping. Keepers of other maps are skipped
                // and left untouched.
                foreach (BubbleKeeper keeper in m_bubbleManager.BubbleKeeper.ToList())
                {
                    if (keeper.MapId != m_mapId)
                    {
                        continue;
                    }

                    var tileContentService = m_workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITileContentBuilderService>();

                    // The keys are copied so entries can be removed inside the loop. Views are
                    // matched by Id because the remembered view and the current view can be
                    // different objects.
                    foreach (var view in keeper.PreviousBubbles.Keys.ToList())
                    {
                        if(_views == null || _views.Count <= 0)
                        { 
                            continue;
                        }

                        var currentView = _views.FirstOrDefault(x => x.Id == view.Id);
                        // Remembered views with no current counterpart stay in the keeper and are
                        // tried again on the next refresh.
                        if(currentView == null)
                        { 
                             continue;
                        }

                        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup tileContentGroup;
                        // Alarm views get alarm tile content with -1 as the instance id. Other
                        // tile views retrieve their own content. Shapes tied to an alarm use their
                        // current alarm instance, other shapes use the tile builder, and any other
                        // view type is skipped and stays remembered.
                        if (view is Platform.Interfaces.Maps.ITileMapObjectView tileMapView)
                        {
                            if (view is Alarm alarm)
                            {
                                tileContentGroup = AlarmSupportHelper.GetTileAlarmContent(m_workspace, alarm.EntityId, -1);
                            }
                            else
                            {
                                tileContentGroup = tileMapView.RetrieveContent();
                            }
                        }
                        else if (view is ShapeItem shapeItem)
                        {
                            if (shapeItem.IsAssociatedToAnAlarm)
                            {
                                tileContentGroup = AlarmSupportHelper.GetTileAlarmContent(m_workspace, shapeItem.EntityId, shapeItem.CurrentlyAssociatedAlarmInstanceId);
                            }
                            else
                            {
                                tileContentGroup = tileContentService.Build(shapeItem.EntityId);
                            }
                        }
                        else
                        {
                            continue;
                        }

                        // The tile is displayed first, so the bubble host looked up below can then
                        // be rebuilt from the previous control.
                        DisplayTile(currentView, tileContentGroup, true);

                        var previousBubbleControl = keeper.PreviousBubbles[view];

                        m_bubbleManager.TileBubbles.TryGetValue(currentView, out var bubbleHost);
                        if (bubbleHost != null)
                        {
                            RebuildBubble(bubbleHost, currentView, tileContentGroup, previousBubbleControl);
                        }

                        // The entry is removed once handled, so each remembered bubble is restored
                        // only once.
                        keeper.PreviousBubbles.Remove(view);
                    }
                }
            }
        }

        private void RebuildBubble(TileBubbleHost availableBubble, IMapObjectView currentView, Lantedor.Synergis.Common.Interfaces.Tiles.ITileContentGroup tileContent, MapBubbleControl previousBubbleControl)
        {
            // The view is associated and attached before the tile is sized. The tile's height and
            // width are copied from the previous control's actual rendered size.
            availableBubble.TileBox.AssociateView(currentView);

            availableBubble.Attach(currentView, this, tileContent);

            availableBubble.TileBox.Tile.Height = previousBubbleControl.ActualHeight;
            availableBubble.TileBox.Tile.Width = previousBubbleControl.ActualWidth;

            // The bubble is marked as moved and given the previous coordinate location and pixel
            // offset.
            availableBubble.Bubble.IsMoved = true;
            availableBubble.Bubble.MovedCoordinateLocation = previousBubbleControl.MovedCoordinateLocation;
            availableBubble.Bubble.MovedOffset = previousBubbleControl.MovedPixelLocation;

            availableBubble.TileBox.IsPinned = !previousBubbleControl.IsPinned;
            availableBubble.Bubble.IsPinned = previousBubbleControl.IsPinned;

            // The restored view is selected, and its entity item ellipse is adjusted to the
            // rebuilt tile box.
            SelectItem(currentView);
            m_bubbleManager.AdjustEntityMapItemEllipse(availableBubble.TileBox);
        }

        public void SetControlsOffset(Thickness offset)
        {
            m_geographicMapCanvas.SetControlsOffset(offset);
        }

        /// <summary>
        /// Adds one layer per descriptor from the map service. Each call creates new layer
        /// instances, and descriptors that return no layer are skipped.
        /// </summary>
        private void AddLayers()
        {
            var layerManager = m_geographicMapCanvas.LayersManager;

            var mapService = m_workspace.Services.Get<IMapService>();
            if (mapService != null)
            {
                foreach (var descriptor in mapService.GetLayers())
                {
                    var layer = descriptor.CreateLayer();
                    if (layer != null)
                    {
                        layer.Initialize(MapEngine);
                        layerManager.AddLayer(layer);
                    }
                }
            }
        }

        /// <summary>
        /// Adds layers based on the MapLayerBuilder Components
        /// </summary>
        /// <param name="mapEngine">Provides a method of accessing the map engine</param>
        /// <remarks>
        /// EXPLANATION: Allows developers to plugin new layers based on the map context
        /// of the map. For example, a plugin equipment to the building center might want
        /// to display the equipment items on the map. The plugin could detect this
        /// and add the items as layers to the map.
        /// </remarks>
        private void AddLayers(Lantedor.Mapping.Interface.IMapEngine mapEngine)
        {
            // Nothing is added when the current map cannot be found. The context passed to
            // builders holds the map's entity guid and the engine's mapping identifier.
            var layerManager = m_geographicMapCanvas.LayersManager;
            var map = GetMap(m_mapId);

            if (map != null)
            {
                Guid engineGuid = MappingHelper.GetMappingIdentifier(mapEngine);
                MapContext mapContext = new MapContext(map.EntityGuid, false, engineGuid);

                // build and add all the layers to the map
                List<IMapLayerBuilder> builders = new List<IMapLayerBuilder>(m_workspace.Components.Get<IMapLayerBuilder>(Lantedor.Synergis.Common.Interfaces.Components.Components.MapLayerBuilder));
                // Builders are sorted by ascending Priority, so lower values are asked first.
                builders.Sort((IMapLayerBuilder first, IMapLayerBuilder second) =>
                {
                    return first.Priority.CompareTo(second.Priority);
                });

                foreach (IMapLayerBuilder builder in builders)
                {
                    var id = builder.UniqueId;
                    if (builder.IsSupported(mapContext))    // if this context is supported by the builder
                    {
                        IList<IMapLayer> layers;
                        // Layers are cached in m_layers per builder UniqueId, so each builder
                        // creates its layers at most once.
                        if (!m_layers.TryGetValue(id, out layers))  // if layer doesn't exist, create it and add it
                        {
                            layers = builder.CreateLayers(mapContext);
                            // If a builder returns null, nothing is cached, and it is asked to
                            // create layers again on the next call.
                            if (layers != null)
                            {
                                m_layers.Add(id, layers);

                                foreach (var layer in layers)
                                {
                                    layer.Initialize(mapEngine);
                                    layerManager.AddLayer(layer);
                                    // On the first add, each layer's index in the manager is set
                                    // from its own priority.
                                    layerManager.SetLayerIndex(layer.Id, layer.Priority);
                                }
                            }
                        }
                        else
                        {
                            // Cached layers that were removed earlier are initialized and
                            // re-added. Every cached layer is then updated with the new context.
                            foreach (var layer in layers)
                            {
                                if (!layerManager.ContainsLayer(layer.Id))
                                {
                                    layer.Initialize(mapEngine);
                                    layerManager.AddLayer(layer);
                                }

                                layer.Update(mapContext);
                            }
                        }
                    }
                    else    // this context is not supported, so remove layer if it was added
                    {
                        IList<IMapLayer> layers;
                        // For an unsupported context the layers leave the manager but stay in
                        // m_layers. A later supported context re-adds the same instances.
                        if (m_layers.TryGetValue(id, out layers))   // if it exists, remove it
                        {
                            foreach (var layer in layers)
                            {
                                layerManager.RemoveLayer(layer.Id);
                            }
                        }
                    }
                }
            }
        }
    }
}
