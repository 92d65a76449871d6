/*
 * Handles mouse input, clustering animation, selection sync, tile display, map switching and event
 * monitoring for the map control. Mouse handlers either start a rectangular lasso (Alt or
 * smart-click mode) or toggle the selection of the clicked map object. Mouse-up and right-click-up
 * events feed a shared timer whose tick tells single from double clicks. Layer visibility changes
 * and invalidation are debounced through timers that end in Query. Selection is kept in step
 * between the SelectedItems guids, m_currentlySelected and the canvas selection, opening or hiding
 * tiles. Switching maps reloads the canvas, layers and monitoring, and can keep the previous
 * geographic view while Ctrl is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Windows.Controls;
using System.Windows.Input;
using Lantedor.Mapping.Interface;
using System.Windows.Media.Animation;
using Lantedor.Platform.Maps.Configuration;
using Lantedor.Platform.Maps.Layers.Visual;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Platform.Maps.Items;
using Lantedor.Geometry;
using Lantedor.Platform.Common;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapLayer = Lantedor.Mapping.Interface.Layers.IMapLayer;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Windows.Data.VisualTree;

namespace Lantedor.Platform.Maps.Controls
{
    public partial class MapHost : IMapHost
    {
        #region Overridden members

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // The base handler runs first, even when the click lands on a button and the method
            // returns early below.
            base.OnPreviewMouseDown(e);

            Point initialPosition = Mouse.GetPosition(this);
            // Hit testing runs against the geographic canvas so a press on a button, or on
            // anything inside one, can be passed to that button.
            var sourceVisual = VisualTreeHelper.HitTest(m_geographicMapCanvas, initialPosition);
            var hitTest = sourceVisual?.VisualHit;
            if (hitTest != null)
            {
                if (hitTest is System.Windows.Controls.Primitives.ButtonBase ||
                    hitTest.FindParent<System.Windows.Controls.Primitives.ButtonBase>(true) != null)
                {
                    // Returning here skips both the lasso and the selection toggle, and the
                    // control does not take keyboard focus.
                    return;
                }
            }

            // Alt or smart-click mode starts a lasso, except in locate-me mode, where the press
            // goes to the object selection branch below.
            if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) || IsInSmartClickMode) && !IsLocateMeMode)
            {
                //Start lasso mode
                e.Handled = true;
                // The lasso starts as a zero-size rectangle at the press point; OnPreviewMouseMove
                // grows it and OnPreviewMouseUp consumes it.
                m_lassoMode = true;
                m_lassoInitialPosition = e.GetPosition(this);
                LassoRectangle.Width = 0;
                LassoRectangle.Height = 0;
                System.Windows.Controls.Canvas.SetLeft(LassoRectangle, m_lassoInitialPosition.X);
                System.Windows.Controls.Canvas.SetTop(LassoRectangle, m_lassoInitialPosition.Y);

                if (IsInSmartClickMode)
                {
                    LassoRectangle.StrokeColor = new SolidColorBrush(Colors.Black) { Opacity = 0.7 };
                    LassoRectangle.FillColor = new SolidColorBrush(Colors.Lime) { Opacity = 0.2 };

                    // The cross is centred on the press point by offsetting it by half its own
                    // size; for example, a 20x20 cross at (100,100) is placed at (90,90).
                    System.Windows.Controls.Canvas.SetLeft(Cross, m_lassoInitialPosition.X - Cross.Width / 2);
                    System.Windows.Controls.Canvas.SetTop(Cross, m_lassoInitialPosition.Y - Cross.Height / 2);
                }
                else
                {
                    LassoRectangle.StrokeColor = Brushes.DodgerBlue;
                    LassoRectangle.FillColor = new SolidColorBrush(Colors.DodgerBlue)
                    { Opacity = 0.3 };
                    // Only the plain lasso is shown at once; in smart-click mode the rectangle and
                    // cross become visible in OnPreviewMouseMove, once they are large enough.
                    LassoRectangle.Visibility = Visibility.Visible;
                }
            }
            else
            {
                //Check geographic map objects
                foreach (IMapLayer layer in m_geographicMapCanvas.LayersManager.Layers)
                {
                    // Each layer is hit tested on its own, so an object reported by more than one
                    // layer is toggled once for each of them.
                    HitTestResult hitTestResult = VisualTreeHelper.HitTest(layer, initialPosition);
                    if (hitTestResult != null)
                    {
                        IMapObjectView mobView = null;

                        //Manage the case where user cliked directly on the map object
                        var visualHit = hitTestResult.VisualHit;
                        if (visualHit is IMapObjectView)
                        {
                            mobView = visualHit as IMapObjectView;
                        }
                        //Manage the case where user clicked on another element of the document
                        else if (visualHit is FrameworkElement)
                        {
                            // A hit on a part of a control template is traced back to its
                            // templated parent, which may be the map object view.
                            mobView = (visualHit as FrameworkElement).TemplatedParent as IMapObjectView;
                        }

                        // Only views that are also IMapVisualObject toggle selection; other hits
                        // are ignored.
                        if (mobView is IMapVisualObject)
                        {
                            if (m_geographicMapCanvas.SelectedItems.Contains(mobView))
                            {
                                // Deselecting only removes the view from the canvas selection; no
                                // tile is hidden on this path.
                                m_geographicMapCanvas.SelectedItems.Remove(mobView);
                            }
                            else
                            {
                                m_geographicMapCanvas.SelectedItems.Add(mobView);

                                var tileView = mobView as ITileMapObjectView;
                                if (tileView != null)
                                {
                                    // Tile views are marked as selected and get their tile built
                                    // from RetrieveContent; the false flag passed to DisplayTile
                                    // here differs from the true used by OnSelectedItemsChanged.
                                    SelectItem(tileView);

                                    var content = tileView.RetrieveContent();
                                    DisplayTile(tileView, content, false);
                                }
                            }
                        }
                    }
                }
            }

            if (!IsKeyboardFocusWithin)
            {
                Focus();
            }
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (m_lassoMode)
            {
                Point lassoFinishPosition = e.GetPosition(this);
                // The rectangle is normalised so dragging in any direction works: from a start of
                // (100,100) to (60,140), width and height are 40 and the top-left corner is
                // (60,100).
                LassoRectangle.Width = Math.Abs(m_lassoInitialPosition.X - lassoFinishPosition.X);
                LassoRectangle.Height = Math.Abs(m_lassoInitialPosition.Y - lassoFinishPosition.Y);
                System.Windows.Controls.Canvas.SetTop(LassoRectangle, Math.Min(lassoFinishPosition.Y, m_lassoInitialPosition.Y));
                System.Windows.Controls.Canvas.SetLeft(LassoRectangle, Math.Min(lassoFinishPosition.X, m_lassoInitialPosition.X));

                if (IsInSmartClickMode)
                {
                    // The cross follows the centre of the current rectangle, again offset by half
                    // its own size.
                    System.Windows.Controls.Canvas.SetLeft(Cross, LassoRectangle.X + LassoRectangle.Width / 2 - Cross.Width / 2);
                    System.Windows.Controls.Canvas.SetTop(Cross, LassoRectangle.Y + LassoRectangle.Height / 2 - Cross.Height / 2);

                    // Both shapes stay collapsed until the rectangle is at least as large as the
                    // cross in both directions; with a 20x20 cross, a 15-pixel-wide drag keeps
                    // them hidden.
                    bool visibility = LassoRectangle.Width >= Cross.Width && LassoRectangle.Height >= Cross.Height;
                    LassoRectangle.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
                    Cross.Visibility = visibility ? Visibility.Visible : Visibility.Collapsed;
                }

                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Every button release records its position, source and button for the click timer,
            // whether or not a lasso is active.
            m_mouseDownLeftClickPosition = e.GetPosition(this);
            m_mouseDownLeftClickOriginalSource = e.OriginalSource;
            m_mouseDownLeftClickChangedButton = e.ChangedButton;
            // The timer is started only if it is not already running, so a second release inside
            // the window joins the pending click instead of restarting it.
            if (!m_timer.IsEnabled)
            {
                m_timer.Start();
            }

            if (m_lassoMode)
            {
                // The lasso flag is cleared before processing, so mouse moves stop resizing the
                // rectangle.
                m_lassoMode = false;
                if (IsInSmartClickMode)
                {
                    ProcessSmartInputs();
                }
                else
                {
                    // The hit-test rectangle is rebuilt from the lasso's canvas position and size,
                    // so it matches what was drawn on screen.
                    var hitTestParameters = new GeometryHitTestParameters(new RectangleGeometry(new Rect(new Point(System.Windows.Controls.Canvas.GetLeft(LassoRectangle), System.Windows.Controls.Canvas.GetTop(LassoRectangle)), new Size(LassoRectangle.Width, LassoRectangle.Height))));
                    DisplayHitTestEntities(hitTestParameters);
                }

                e.Handled = true;
            }

            if (!IsKeyboardFocusWithin)
            {
                Focus();
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            // Right-click counting depends on m_timer; when it is null the click is still marked
            // handled but nothing else happens.
            if (m_timer != null)
            {
                m_rightClickCount++;
                m_mouseDownRightClickPosition = e.GetPosition(this);
                // A right click over a MapItem's shape is counted but does not start the timer, so
                // that click is only resolved by a timer already running.
                if (!GetViews().OfType<MapItem>().Any(v => v.IsMouseOverShape))
                {
                    if (!m_timer.IsEnabled)
                    {
                        m_timer.Start();
                    }
                }
            }

            // The event is always marked handled, whether or not the click was counted.
            e.Handled = true;
        }

        private void UpdateMonitoring()
        {
            if (m_disposed)
            {
                return;
            }

            IBOMap map = GetMap(m_mapId);
            // A limit of -1 turns this check off and leaves MonitorClusteredEntities unchanged, as
            // does a map that cannot be found.
            if (map != null && m_maxEntitiesForEventMonitoringUnderClusters > -1)
            {
                var mapObjectsWithGuidId = map.MapObjects
                    .Count(mo => mo.Link != null);
                // Only map objects with a Link are counted; with a limit of 50, 30 linked objects
                // enable clustered monitoring and 60 disable it.
                this.Monitoring.MonitorClusteredEntities =
                    mapObjectsWithGuidId <= m_maxEntitiesForEventMonitoringUnderClusters;
            }
        }
        #endregion Overridden members

        #region Event Handlers

        private void OnLayerIsDisplayedChanged(object sender, IMapLayer e)
        {
            if (m_layerIsDislayedChangedTimer == null)
            {
                // The debounce timer is created on the first change and reused afterwards; its
                // tick runs on this control's dispatcher.
                m_layerIsDislayedChangedTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Normal, OnLayerIsDisplayedChangedTimerTick, Dispatcher);
            }

            if (e is KmlLayer && e.Visibility == Visibility.Visible)
            {
                // A KML layer that becomes visible has its views repositioned at once, without
                // waiting for the debounced query.
                m_geographicMapCanvas.Reposition(GetViews().Where(v => v.LayerId == e.Id), false);
            }

            // Stopping and restarting makes a burst of layer toggles produce a single Query 250 ms
            // after the last one; before the map engine has loaded, the timer stays stopped.
            m_layerIsDislayedChangedTimer.Stop();
            if (m_isMapEngineLoaded)
            {
                m_layerIsDislayedChangedTimer.Start();
            }
        }

        private void OnLayerIsDisplayedChangedTimerTick(object sender, EventArgs e)
        {
            // Stopping the timer first makes the tick act once, like a one-shot delay.
            m_layerIsDislayedChangedTimer.Stop();
            Query();
        }

        private void PrefetchAllMapEntities(IList<IMapObject> items)
        {
            if (items == null || m_disposed)
            {
                return;
            }

            //Find out which entities need to be prefetched
            var queriedFields = new HashSet<PrefetchQueryData>();
            foreach (IMapObject mapObject in items)
            {
                // Each map object reports the entities it needs; null lists and null entries are
                // skipped, and the set drops entries that compare equal.
                var prefetchData = mapObject.Prefetch();
                if (prefetchData != null)
                {
                    foreach (PrefetchQueryData prefetchQueryData in prefetchData)
                    {
                        if (prefetchQueryData != null)
                        {
                            queriedFields.Add(prefetchQueryData);
                        }
                    }
                }
            }

            var query = new EntityGuidQuery();
            foreach (PrefetchQueryData prefetchQueryData in queriedFields)
            {
                // The first pass queries every guid with an undefined type and deleted entities
                // included, to bring the entities into the entity manager and learn their types.
                query.AddQuery(prefetchQueryData.Guid, EntityType.Undefined, ValidFlags.IncludeDeleted);
            }

            m_proxy.EntityManager.EntityQuery(query);

            query = new EntityGuidQuery();

            foreach (PrefetchQueryData prefetchQueryData in queriedFields)
            {
                // The second pass looks up each entity loaded by the first pass and re-queries it
                // with its real type and the flags it asked for; guids that are still unknown are
                // left out.
                var plugin = m_proxy.EntityManager.GetEntity<IBOEntity>(prefetchQueryData.Guid);

                if (plugin != null)
                {
                    query.AddQuery(prefetchQueryData.Guid, plugin.Type, prefetchQueryData.Flags);
                }
            }

            m_proxy.EntityManager.EntityQuery(query);
        }

        private void Clusterize(IMapObjectView view, Cluster clusterView)
        {
            // The tile and notifications are hidden for every clusterized view, even when no
            // cluster is supplied and no animation runs.
            HideTile(view, true);
            view.HideAllNotification();

            if (clusterView != null)
            {
                ClusterizeAnimation(view, clusterView);
            }
        }

        #region Clusterization animation

        private void CheckControlsAvailability(IEnumerable<IMapObject> mapObjects)
        {
            // fov
            SmartClickAvailable = false;
            // Availability is reset first, so a null list leaves smart click turned off.
            if (mapObjects == null)
            {
                return;
            }
            // Smart click needs at least one field-of-view entity that shows its field of view,
            // and is never available in locate-me mode.
            SmartClickAvailable = !IsLocateMeMode && mapObjects.OfType<MOFieldOfViewEntity>().Any(item => item.ShowFieldOfView);
        }

        /// <summary>
        /// This method creates the animation that moves the smaller view to the center of the bigger <paramref name="target"/> view.
        /// </summary>
        /// <param name="toTranslate">The smaller view that the animation will be applied on.</param>
        /// <param name="target">The bigger view which will contain the other views</param>
        private void ClusterizeAnimation(IMapObjectView toTranslate, IMapObjectView target)
        {
            // The view is passed both as the source of the position data and as the element to
            // animate, so it only animates when it is a FrameworkElement.
            ClusterizeAnimation(toTranslate, toTranslate as FrameworkElement, target);
        }

        private readonly HashSet<FrameworkElement> m_clusterizingViews = new HashSet<FrameworkElement>();

        private void ClusterizeAnimation(IMapObjectView source, FrameworkElement toTranslate,
            IMapObjectView target)
        {
            // The animation runs only for a FrameworkElement heading into a Cluster; any other
            // case falls through to hiding and repositioning the source.
            if (toTranslate != null && target is Cluster cluster)
            {
                // Collapsed views are skipped because nothing would be seen animating.
                if (toTranslate.Visibility == Visibility.Collapsed)
                {
                    return;
                }

                // We don't want to have multiple animations for the same view
                // Views stay in this set while the fade-out animation below is running.
                if (m_clusterizingViews.Contains(toTranslate))
                {
                    return;
                }

                // Both desired positions are needed to compute the offset, so an empty one cancels
                // the animation.
                if (cluster.DesiredPosition.IsEmpty || ((IMapObjectView)source).DesiredPosition.IsEmpty)
                {
                    return;
                }

                // The deltas move the view's centre onto the cluster's centre; with a cluster
                // MinWidth of 40 and a view 20 wide, xDelta is 10.
                double xDelta = cluster.MinWidth / 2 - source.ActualWidth / 2;
                double yDelta = cluster.MinHeight / 2 - source.ActualHeight / 2;

                // Continuing the example, a cluster at X 300 and a view at X 250 give a target
                // translation of 50 + 10 = 60 pixels.
                double toX = cluster.DesiredPosition.X - ((IMapObjectView)source).DesiredPosition.X + xDelta;
                double toY = cluster.DesiredPosition.Y - ((IMapObjectView)source).DesiredPosition.Y + yDelta;

                //Saves the former transform that is applied on the prior location of the view because 
                //all previous transforms will be erased after the movement
                Transform formerTransform = toTranslate.RenderTransform?.Clone();

                // The moves and the fade share a 600 ms duration, so the view reaches the cluster
                // just as it disappears.
                DoubleAnimation xMove = new DoubleAnimation { From = 0, To = toX, Duration = new Duration(TimeSpan.FromMilliseconds(600)) };
                DoubleAnimation yMove = new DoubleAnimation { From = 0, To = toY, Duration = new Duration(TimeSpan.FromMilliseconds(600)) };

                DoubleAnimation opacityFadeOut = new DoubleAnimation
                {
                    Name = "ClusterizeOpacityAnimation",
                    From = 1,
                    To = 0,
                    FillBehavior = FillBehavior.Stop,
                    Duration = new Duration(TimeSpan.FromMilliseconds(600))
                };

                opacityFadeOut.Completed += (sender, args) =>
                {
                    m_clusterizingViews.Remove(toTranslate);
                    toTranslate.Visibility = Visibility.Hidden;
                    // The pre-animation transform is restored once the view is hidden, dropping
                    // the translation added below.
                    toTranslate.RenderTransform = formerTransform;
                };

                // Any existing transform is kept as the first child so the view keeps its current
                // rendering while the new TranslateTransform, always the last child, is animated.
                var transformGroup = new TransformGroup();
                if (toTranslate.RenderTransform != null)
                {
                    transformGroup.Children.Add(toTranslate.RenderTransform);
                }
                transformGroup.Children.Add(new TranslateTransform());
                toTranslate.RenderTransform = transformGroup;

                // The three timelines are limited to 20 frames per second.
                Timeline.SetDesiredFrameRate(xMove, 20);
                Timeline.SetDesiredFrameRate(yMove, 20);
                Timeline.SetDesiredFrameRate(opacityFadeOut, 20);

                m_clusterizingViews.Add(toTranslate);
                toTranslate.BeginAnimation(UIElement.OpacityProperty, opacityFadeOut);

                ((TranslateTransform)transformGroup.Children[transformGroup.Children.Count - 1]).BeginAnimation(
                    TranslateTransform.XProperty, xMove);
                ((TranslateTransform)transformGroup.Children[transformGroup.Children.Count - 1]).BeginAnimation(
                    TranslateTransform.YProperty, yMove);

                var viewGroup = toTranslate as IMapObjectViewGroup;
                if (viewGroup != null)
                    foreach (IMapObjectViewChild child in viewGroup.GetChildren())
                    {
                        // Children of a view group are animated with the same source, so they all
                        // move by the offset computed for the parent view.
                        ClusterizeAnimation(source, child as FrameworkElement, target);
                    }
            }
            else
            {
                // Without a cluster to move into, or with no element to animate, the view is
                // hidden straight away and repositioned on the map engine.
                source.Visibility = Visibility.Hidden;
                ((IMapObjectView)source).Reposition(MapEngine);
            }
        }
        #endregion

        /// <summary>
        /// Callback method called when the prefetch is completed
        /// </summary>
        /// <param name="ar">The asynchronous result object</param>
        private void OnPrefetchCompleted(IAsyncResult ar)
        {
            // The first prefetch is ended before chaining; the async state must be the view list,
            // or the extended prefetch is not started.
            MapsHelper.EndPrefetch(ar);

            IList<IMapObjectView> toAdd = ar.AsyncState as IList<IMapObjectView>;
            if (toAdd != null)
            {
                //Begin a new prefetch for the extended fields
                MapsHelper.BeginPrefetchExtended(m_proxy, toAdd, OnPrefetchExtendedCompleted, toAdd);
            }
        }

        /// <summary>
        /// Callback method called when the extended prefetch is completed
        /// </summary>
        /// <param name="ar">The asynchronous result object</param>
        private void OnPrefetchExtendedCompleted(IAsyncResult ar)
        {
            MapsHelper.EndPrefetch(ar);

            IList<IMapObjectView> views = ar.AsyncState as IList<IMapObjectView>;

            if (views != null)
            {
                // All entities are prefetched, we can add the views in the canvas
                Action action = () =>
                {
                    // The action is queued through the control's dispatcher, and the canvas is
                    // checked when it runs rather than when it is queued.
                    if (m_geographicMapCanvas != null)
                    {
                        foreach (var view in views)
                        {
                            // Each view is initialised with the workspace and this host before all
                            // of them are added to the canvas in one call.
                            view.Initialize(m_workspace, this);
                        }
                        m_geographicMapCanvas.Add(views);
                    }
                };

                Dispatcher.BeginInvoke(action);
            }
        }

        private List<Guid> FilterOnlyDisplayableEntities(List<Guid> entities)
        {
            var returnValue = new List<Guid>();

            foreach (var guid in entities)
            {
                var entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                // Entities missing from the entity manager are dropped along with forced arming,
                // camera and zone entities; the input order and any duplicates are kept.
                if (entity != null &&
                    entity.Type != EntityType.ForcedArming &&
                    entity.Type != EntityType.Camera &&
                    entity.Type != EntityType.Zone)
                {
                    returnValue.Add(guid);
                }
            }
            return returnValue;
        }

        private void OnBubbleManagerTileClosed(object sender, IMapObjectView view)
        {
            if (view != null)
            {
                // A closed tile with no view attached is ignored.
                CloseItem(view);
            }
        }

        private void OnBubbleManagerTileGotFocus(object sender, ITileState state)
        {
            DisplayedTileState = state;
        }

        private void OnMapIdChanged()
        {
            // The map of the current m_mapId and the newly requested MapId are both resolved; when
            // the requested map is not found, its raw MapId is used as the target guid.
            var detectedMapBo = GetMap(m_mapId);
            var selectedMapBo = GetMap(MapId);
            var selectedGuid = selectedMapBo == null ? MapId : selectedMapBo.EntityGuid;

            m_previousMapId = m_mapId;

            // The map is reloaded only when exactly one of these is true: the target guid equals
            // the current id, or a map service exists.
            if ((selectedGuid == m_mapId) != (m_mapService != null))
            {
                m_mapId = selectedGuid;
                try
                {
                    IsLoading = true;

                    bool useLastView = m_previousView != null && selectedMapBo != null && selectedMapBo.GeoLocalized; //We can't use the latest view if the previous view is null
                    // The previous view is kept only while either Ctrl key is held; otherwise it
                    // is cleared and not applied.
                    if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) <= 0 && (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) <= 0)
                    {
                        useLastView = false;
                        m_previousView = null;
                    }
                    else
                    {
                        if (detectedMapBo != null && selectedMapBo != null)
                        {
                            //If it is a geographic map, it has to be used only when both map are geographic
                            useLastView = detectedMapBo.GeoLocalized && selectedMapBo.GeoLocalized;

                            // Remove the previous map view if switching into a geographic map
                            m_previousView = useLastView ? m_geographicMapCanvas.GetDefaultView() : null;
                        }
                    }
                    CloseCurrentMap();

                    if (selectedMapBo != null)
                    {
                        m_geographicMapCanvas.Load(selectedMapBo);
                        // MapEngine is taken from the canvas only after Load, and layers and
                        // monitoring are attached to it afterwards.
                        MapEngine = m_geographicMapCanvas.MapEngine;

                        // If the map is the default map, set the zoom to 22 (max zoom in MapControl)
                        var maxZoom = selectedMapBo.EntityGuid == Guids.DefaultMapId ? 22 : selectedMapBo.MaxZoom;
                        MaxZoomFactor = maxZoom;
                        m_maxZoomLevel = maxZoom;

                        AddLayers(MapEngine);

                        StartMonitoring();
                        Focus();

                        // A pending requested entity takes priority over restoring the previous
                        // view.
                        if (RequestedEntity.Key == Guid.Empty)
                        {
                            if (useLastView)
                            {
                                ApplyPreviousView(selectedMapBo);
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block raises MapChanged and clears the loading state even when
                    // loading throws, and the navigation flag is reset only after subscribers have
                    // read it.
                    MapChanged?.Invoke(this, RequestedNavigationFromMapItem);
                    RequestedNavigationFromMapItem = false;
                    IsLoading = false;
                }
            }
        }

        private void OnSelectedItemsChanged()
        {
            // m_isApplyingSelection keeps this handler from reacting while a selection is being
            // applied, and the method needs both the tracked selection and the workspace.
            if (m_isApplyingSelection || m_currentlySelected == null || m_workspace == null)
                return;

            // The two lists are a diff between tracked views and selected guids; with {A,B}
            // tracked and {B,C} selected, A is removed and C is added.
            List<IMapObjectView> itemsToRemove = new List<IMapObjectView>();
            List<Guid> itemsToAdd = new List<Guid>(SelectedItems);
            //Removed from the list           
            foreach (var mapObjectView in m_currentlySelected)
            {
                var mobGuid = mapObjectView.UniqueId;
                if (!SelectedItems.Contains(mobGuid))
                {
                    itemsToRemove.Add(mapObjectView);
                }
                if (SelectedItems.Contains(mobGuid))
                {
                    itemsToAdd.Remove(mobGuid);
                }
            }

            foreach (var mapObjectView in itemsToRemove)
            {
                // Each removed view has its tile hidden and is taken out of both the canvas
                // selection and the tracked set, before notifications are detached for the whole
                // batch.
                HideTile(mapObjectView, true);
                mapObjectView.IsSelected = false;
                m_geographicMapCanvas?.SelectedItems?.Remove(mapObjectView);
                m_currentlySelected.Remove(mapObjectView);
            }

            m_bubbleManager?.DetachNotification(itemsToRemove);

            RefreshDisplayedContent();

            //Added to the list
            var tileContentBuilderService = m_workspace.Services.Get<ITileContentBuilderService>();
            // Without the tile content builder service, new guids are not tracked or selected at
            // all.
            if (tileContentBuilderService != null)
            {
                // m_views is locked while guids are resolved; guids with no view are silently
                // skipped.
                lock (m_views)
                {
                    foreach (var guid in itemsToAdd)
                    {
                        IMapObjectView mapObjectView;
                        if (m_views.TryGetValue(guid, out mapObjectView))
                        {
                            m_currentlySelected.Add(mapObjectView);
                            m_geographicMapCanvas.SelectedItems.Add(mapObjectView);

                            // Tiles open only for entity map items with a non-empty entity id
                            // whose built content is not null.
                            if (mapObjectView is EntityMapItem)
                            {
                                var mapItem = (EntityMapItem)mapObjectView;
                                if (mapItem.EntityId != Guid.Empty)
                                {
                                    var content = tileContentBuilderService.Build(mapItem.EntityId);
                                    if (content != null)
                                    {
                                        DisplayTile(mapObjectView, content, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void OnIsMonitoringChanged()
        {
            if (IsMonitoring)
            {
                StartMonitoring();
            }
            else
            {
                StopMonitoring();
            }
        }

        public void UpdateEntityMonitorFilter()
        {
            // The filter is updated, and subscribers notified, only while monitoring is on.
            if (IsMonitoring)
            {
                Monitoring.UpdateEntityMonitorFilter();
                RefreshEntityFilter?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnTimerInvalidateTick(object sender, EventArgs eventArgs)
        {
            // The invalidate timer is stopped before querying so each start leads to a single
            // Query.
            m_invalidateTimer.Stop();
            Query();
        }

        #endregion

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Each tick adds 50 to the counter, and the click is resolved once the total reaches
            // 200, on the fourth tick.
            m_milliseconds += 50;
            if (m_milliseconds >= 200)
            {
                if (m_timer != null)
                {
                    m_timer.Stop();
                }

                // A single left click takes priority; right clicks count only when no single left
                // click is pending, and three or more right clicks match no handler.
                if (m_clickCount == 1)
                {
                    HandleSingleClick();
                }
                else if (m_rightClickCount == 1)
                {
                    HandleSingleRightClick();
                }
                else if (m_rightClickCount == 2)
                {
                    HandleDoubleRightClick();
                }
                // All counters are cleared after a decision, so the next click starts a fresh
                // window.
                m_rightClickCount = 0;
                m_clickCount = 0;
                m_milliseconds = 0;
            }
        }

        #region MapControl event handlers
        private void OnMapControlLayersReset(object sender, EventArgs e)
        {
            m_layers.Clear();
        }

        private void OnMapControlSelectionChanged(object sender, EventArgs e)
        {
        }

        private void OnMapControlViewChanged(object sender, EventArgs e)
        {
            // Map objects are loaded for the new view only once the engine reports a loaded map.
            if (MapEngine != null && MapEngine.IsMapLoaded)
            {
                LoadMapObjectsOnViewChanged();
            }
            try
            {
                // m_ignoreEvents is set while ViewArea is assigned from the canvas, and the
                // finally block clears it even if the assignment throws.
                m_ignoreEvents = true;

                var viewArea = m_geographicMapCanvas.ViewArea;

                // An empty view area is never copied into ViewArea.
                if (!viewArea.Equals(LatLngRectangle.Empty))
                {
                    ViewArea = viewArea;
                }
            }
            finally
            {
                m_ignoreEvents = false;
            }
        }

        private void OnRefreshMapObjectsRequested(object sender, EventArgs e)
        {
            InvalidateMapObjects();
        }


        private List<IMapObject> GetMapObjectsInView(IList<IMapObject> mapObjects)
        {
            var returnValue = new List<IMapObject>();
            foreach (var mo in mapObjects)
            {
                var multple = mo as IMultiplePoints;
                if (multple == null)
                {
                    // With a georeference, positions are compared in pixels; without one, or
                    // without an engine, the latitude and longitude test below is used.
                    if (MapEngine?.GeoReference != null)
                    {
                        var point = MapEngine.CoordinateToPixel(new Coordinate(mo.Latitude, mo.Longitude));
                        if (point != null)
                        {
                            var topLeft = MapEngine.CoordinateToPixel(m_viewArea.TopLeft);
                            var bottomRight = MapEngine.CoordinateToPixel(m_viewArea.BottomRight);
                            // Min and max make the test independent of how the corners map to
                            // pixels; with corners at (100,50) and (400,300), a point at (200,120)
                            // is inside.
                            if (
                                topLeft != null &&
                                bottomRight != null &&
                                point.Value.X >= Math.Min(topLeft.Value.X, bottomRight.Value.X) &&
                                point.Value.X <= Math.Max(topLeft.Value.X, bottomRight.Value.X) &&
                                point.Value.Y >= Math.Min(topLeft.Value.Y, bottomRight.Value.Y) &&
                                point.Value.Y <= Math.Max(topLeft.Value.Y, bottomRight.Value.Y))
                            {
                                returnValue.Add(mo);
                            }
                        }
                    }
                    else if (m_viewArea.Contains(mo.Latitude, mo.Longitude))
                    {
                        returnValue.Add(mo);
                    }
                }
                else
                {
                    // Objects with several points are kept when any part of them falls in the view
                    // area, as decided by IsPartOfArea.
                    if (multple.IsPartOfArea(m_viewArea))
                    {
                        returnValue.Add(mo);
                    }
                }
            }
            return returnValue;
        }
        #endregion
    }
}
