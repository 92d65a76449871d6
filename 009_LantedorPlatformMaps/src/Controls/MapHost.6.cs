/*
 * Part of MapHost that feeds new map objects into clustering, zooms onto and selects a single
 * view, marks layers that hold alarm content, and gathers the ids caught by a lasso.
 * AddMapObjectsAsync appends to the shared m_staticMapObjects list and passes only the objects
 * returned by GetMapObjectsInView to m_mapItemsDisplayOptimizer. It then either refreshes alarm
 * notifications or queues deselection of non-alarm views. ZoomOnView reads and then clears
 * RequestedEntity, fits the geographic canvas to the view's bounds or sets a zoom level, and may
 * build and show a tile from request fields or from the view's entity. LassoHitTestCollector is a
 * hit-test callback whose lists fill with entity and layout ids.
 */
namespace Lantedor.Platform.Maps.Controls
{
    #region Using Directives

    using Lantedor.Framework.BusinessObjects.Extensions;
    using Lantedor.Geometry;
    using Lantedor.KeyBindings;
    using Lantedor.Mapping;
    using Lantedor.Mapping.Interface;
    using Lantedor.Mapping.Interface.WPF;
    using Lantedor.Mapping.Layers;
    using Lantedor.Mapping.Math;
    using Lantedor.Net;
    using Lantedor.Platform;
    using Lantedor.Platform.Common;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Interfaces.Video;
    using Lantedor.Platform.Maps.Configuration;
    using Lantedor.Platform.Maps.Geometry;
    using Lantedor.Platform.Maps.Items;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Platform.Maps.Optimization;
    using Lantedor.Platform.Maps.Providers;
    using Lantedor.Platform.Maps.SelectionMethods;
    using Lantedor.Platform.Tiles;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Runet.Common.Models;
    using Lantedor.Security;
    using Lantedor.Sentinel.Common.Interfaces.Services;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Extension;
    using Lantedor.Synergis.Common.Interfaces.AccessControl;
    using Lantedor.Synergis.Common.Interfaces.AccessControl.Operation;
    using Lantedor.Synergis.Common.Interfaces.AccessControl.Operation.Requests;
    using Lantedor.Synergis.Common.Interfaces.Camera;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Fields.Management;
    using Lantedor.Synergis.Common.Interfaces.Maps;
    using Lantedor.Synergis.Common.Interfaces.Maps.MapShape;
    using Lantedor.Synergis.Common.Interfaces.Security;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Synergis.Common.Interfaces.Users;
    using Lantedor.Synergis.Common.Utilities;
    using Lantedor.Synergis.Common.Utilities.Cameras;
    using Lantedor.Synergis.Common.Utilities.Extensions;
    using Lantedor.Synergis.Common.Utilities.Fields;
    using Lantedor.Synergis.Common.Utilities.Fields.Policies;
    using Lantedor.Synergis.Common.Utilities.Maps;
    using Lantedor.Synergis.Common.Utils.Maps;
    using Lantedor.Threading.Tasks;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Controls;
    using Lantedor.Workspace.Controls.ContextMenus;
    using Lantedor.Workspace.Monitors;
    using Lantedor.Workspace.Tiles;
    using System;
    using System.Collections.Generic;
    using System.Device.Location;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    #endregion Using Directives

    /// <summary>
    /// Control to display a geographic or tile map.
    /// </summary>
    public partial class MapHost : IMapHost
    {
        #region Private methods

        /// <summary>
        /// Add and clusterize the specified map objects to this map host.
        /// </summary>
        /// <param name="mapObjects">The MapObjects to add.</param>
        private async Task AddMapObjectsAsync(IList<IMapObject> mapObjects)
        {
            // A null list fails before any shared state is touched.
            if (mapObjects == null)
            {
                throw new ArgumentNullException();
            }

            // m_staticMapObjects is locked on itself while appending, so the whole batch goes in
            // as one step with respect to other code that locks the same list.
            lock (m_staticMapObjects)
            {
                m_staticMapObjects.AddRange(mapObjects);
            }

            this.AddMapObjectsToList(mapObjects);
            // Only the objects returned here go on to clustering, although all of them were
            // recorded in the two lists above.
            var mapObjectsInView = GetMapObjectsInView(mapObjects);

            // True when an alarm is in the new items list, including all clusters. No need to search clusters.
            bool requestDisplayTile = mapObjectsInView.Exists(x => x is IAlarmSupport alarm && alarm.AlarmState == AlarmState.Triggered);

            try
            {
                // The optimizer gets this host's callbacks to create, cluster and show views and
                // to report max zoom. Any exception it throws is swallowed, so the alarm step
                // below always runs.
                await m_mapItemsDisplayOptimizer.AddAndClusterizeItems(
                    mapObjectsInView,
                    this.CreateViews,
                    this.Clusterize,
                    this.ShowViews,
                    false,
                    this.IsAtMaxZoomLevel,
                    false);
            }
            catch //Recover if something wrong happens in the cluster
            {
            }

            // With no triggered alarm among the new in-view objects, only the notifications are
            // refreshed, and only when m_mapMonitoring exists. Otherwise the deselection is queued
            // on the dispatcher to run after the current work, and its task is not awaited.
            if (!requestDisplayTile)
            {
                m_mapMonitoring?.UpdateAlarmsNotifications();
            }
            else
            {
                this.Dispatcher.BeginInvoke(new Action(this.UnselectViewsWithoutAlarmSupport)).Task.FireAndForget();
            }
        }

        /// <summary>
        /// Zoom onto a specific view.
        /// </summary>
        /// <param name="view">View to zoom in to.</param>
        /// <param name="fields">Field collection requested from the client.</param>
        private void ZoomOnView(IMapObjectView view, FieldsCollection fields = null, bool displayTile = false)
        {
            // Without a map for MapId nothing happens at all, and RequestedEntity is left
            // unchanged.
            var map = GetMap(MapId);

            if (map != null)
            {
                // A pending request, meaning a non-empty key, replaces the whole selection with
                // this view. The view is initialized on first use so that it has a map engine.
                if (RequestedEntity.Key != Guid.Empty)
                {
                    ClearSelection();

                    // Select the view, so it will focus on it if it is inside a cluster.
                    if (view != null)
                    {
                        view.IsSelected = true;
                        m_currentlySelected.Add(view);
                        if (view.MapEngine == null)
                        {
                            view.Initialize(m_workspace, this);
                        }
                        if (view is Macro)
                        {
                            (view as Macro).ShowContent();
                        }
                    }
                }

                // MapItem views get a latitude/longitude box for the canvas to fit; other views
                // get a zoom level and a centre instead.
                if (view is MapItem)
                {
                    var item = view as MapItem;
                    var north = item.Latitude;
                    var south = item.Latitude;
                    var west = item.Longitude;
                    var east = item.Longitude;
                    double width;
                    double height;
                    LatLngRectangle viewArea;

                    if (view is ShapeItem || view is ShapedEntityItem)
                    {
                        IReadOnlyList<Point> points;
                        if (view is ShapeItem)
                        {
                            points = (view as ShapeItem).Points;
                        }
                        else
                        {
                            points = (view as ShapedEntityItem).Points;
                        }

                        // Shapes use the bounding box of their points, with Y as latitude and X as
                        // longitude. A null or empty point list leaves the box at the item's
                        // single position.
                        if (points != null && points.Any())
                        {
                            north = points.Select(p => p.Y).Max();
                            south = points.Select(p => p.Y).Min();
                            west = points.Select(p => p.X).Min();
                            east = points.Select(p => p.X).Max();
                        }
                    }
                    else
                    {
                        // A NaN relative size means no extent on that axis. Example: latitude 45
                        // with RelativeHeight 0.01 gives north 45.005 and south 44.995.
                        var relativeHeight = item.RelativeHeight;
                        if (!double.IsNaN(relativeHeight))
                        {
                            north = item.Latitude + (relativeHeight / 2);
                            south = item.Latitude - (relativeHeight / 2);
                        }
                        var relativeWidht = item.RelativeWidth;
                        if (!double.IsNaN(relativeWidht))
                        {
                            west = item.Longitude - (relativeWidht / 2);
                            east = item.Longitude + (relativeWidht / 2);
                        }
                    }

                    // Each side is pushed out by m_viewAreaZoomRatio times the span. Example: a
                    // height of 0.01 with a ratio of 0.25 moves north to 45.0075 and south to
                    // 44.9925. A point item has zero spans, so it gets no padding and the area
                    // stays a single point.
                    width = east - west;
                    height = north - south;

                    west -= (width * m_viewAreaZoomRatio);
                    east += (width * m_viewAreaZoomRatio);
                    north += (height * m_viewAreaZoomRatio);
                    south -= (height * m_viewAreaZoomRatio);

                    viewArea = new LatLngRectangle(north, west, south, east);

                    // Only the geographic canvas takes the area; without one, the computed box
                    // goes unused.
                    if (m_geographicMapCanvas != null)
                    {
                        m_geographicMapCanvas.ViewArea = viewArea;
                    }
                }
                else
                {
                    // For Well-Known-Text, use a fixed zoom level when zoomed on an entity.
                    if (map.ProviderId == new Guid("{aef66392-87a1-4f8b-a281-ab12691fb8ee}"))
                    {
                        m_geographicMapCanvas.ZoomLevel = 1.4280498027801514;
                    }
                    else
                    {
                        // Maps with a provider id zoom five levels out from their maximum, so
                        // MaxZoom 20 gives 15. With an empty provider id, the maximum itself is
                        // used.
                        m_geographicMapCanvas.ZoomLevel = map.ProviderId != Guid.Empty ? map.MaxZoom - 5.0 : map.MaxZoom;
                    }

                    Center = new Coordinate(view.Location.Latitude, view.Location.Longitude);
                }

                // Request for an alarm or an entity with content to be displayed in the tile if needed
                var eventService = m_workspace.Services.Get<IEventService>();

                // Request fields come first. When they exist along with an event service and a
                // view, the event drives selection and the tile; otherwise the view's own entity
                // is used further down.
                if (fields != null && eventService != null && view != null)
                {
                    EventType eventType = fields.GetValueOrDefault<EventType>("EventType");
                    int eventSubType = fields.GetValueOrDefault<int>("EventSubType");

                    // A non-empty alarm GUID, or an event type the service accepts for tiles,
                    // leads to selection and, if displayTile is set, to a tile.
                    if (fields.GetValueOrDefault<Guid>("AlarmGuid") != Guid.Empty || eventService.CanBeDisplayedInTile(new EventTypeData(eventType, eventSubType)))
                    {
                        // If an alarm is hit, this logic will select the rightful alarm view.
                        if (m_currentlySelected.Find(x => x.UniqueId == view.Id) == null)
                        {
                            // Views are matched by UniqueId against view.Id, so a view already
                            // selected by the request branch above is not added twice.
                            SelectItem(view);
                        }

                        if (displayTile)
                        {
                            var tileContentBuilderService = m_workspace.Services.Get<ITileContentBuilderService>();
                            if (tileContentBuilderService != null)
                            {
                                // When a timestamp is present, the camera key is dropped before
                                // building, so the group comes from the remaining fields. The same
                                // timestamp then puts the first non-file video content into
                                // playback.
                                if (fields.Contains("EventTimestamp") && fields.Contains("CameraGuid"))
                                {
                                    fields.Remove("CameraGuid");
                                }

                                ITileContentGroup tileContentGroup = tileContentBuilderService.Build(fields);
                                if (tileContentGroup != null)
                                {
                                    this.DisplayTile(view, tileContentGroup, true);

                                    IVideoContent videoContent = tileContentGroup?.Contents?.FirstOrDefault(c => c is IVideoContent && !(c is IVideoFileContent)) as IVideoContent;
                                    // The timestamp is cast directly, so it must be stored as a
                                    // DateTime.
                                    if (videoContent != null && fields.Contains("EventTimestamp"))
                                    {
                                        // Handle the case where an shared tile content in maps tiles is applied with playback mode.
                                        videoContent.ApplyPlayback((DateTime)fields["EventTimestamp"]);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (view != null)
                {
                    // Select the view when no entity is requested for display.
                    // Adding this check, the view is not displayed as selected twice in the "selected" area.
                    if (m_currentlySelected.Find(x => x.UniqueId == view.Id) == null)
                    {
                        SelectItem(view);
                        if (view is Macro)
                        {
                            (view as Macro).ShowContent();
                        }
                    }

                    // A tile is shown only for identity items and only on request. Alarm views and
                    // alarm shapes go through the alarm click handling with their current state.
                    // Any other identity item gets a tile built from its entity id, and nothing is
                    // shown if the builder service or the group is missing.
                    if (view is IIdentityItem && displayTile)
                    {
                        if (view is Alarm || (view is ShapeItem && ((ShapeItem)view).IsAlarmShape))
                        {
                            AlarmSupportHelper.HandleAlarmSingleClick(view as MapItem, m_workspace, (view as IIdentityItem).EntityId, (view as IAlarmSupport).AlarmState, -1);
                        }
                        else
                        {
                            ITileContentBuilderService tileContentBuilderService = m_workspace.Services.Get<ITileContentBuilderService>();
                            if (tileContentBuilderService != null)
                            {
                                // Create the tile content
                                ITileContentGroup tileContentGroup = tileContentBuilderService.Build((view as IIdentityItem).EntityId);

                                if (tileContentGroup != null)
                                {
                                    DisplayTile(view, tileContentGroup, true);
                                }
                            }
                        }
                    }
                }

                // Once a view has been handled the request is consumed, so later zooms no longer
                // clear and replace the selection.
                if (view != null)
                {
                    RequestedEntity = new KeyValuePair<Guid, FieldsCollection>(Guid.Empty, null);
                }
            }
        }

        /// <summary>
        /// Updates the alarms' layer indicator
        /// </summary>
        /// <param name="objects">MapObject list to represent</param>
        private void _updateAlarmLayerIndicator(IMapObject[] objects)
        {
            // Nothing is marked unless monitoring exists and is enabled. Each object's layer is
            // then flagged on the current canvas, once per object, even when several objects share
            // a layer.
            if (m_mapMonitoring != null && m_mapMonitoring.IsEnabled)
            {
                var layerManager = MapEngine.GetCurrentCanvas().LayerManager;
                objects.ForEach(item => layerManager.IndicateHasContent(item.LayerId));
            }
        }

        /// <summary>
        /// Collects the entities and tile layouts hit by the lasso selection.
        /// </summary>
        private sealed class LassoHitTestCollector
        {
            /// <summary>
            /// Both lists and mapHost must be assigned before hit testing, because the callback
            /// only adds to them and never creates them.
            /// </summary>
            public List<Guid> itemsHit;
            public List<Guid> layoutsHit;
            public MapHost mapHost;

            /// <summary>
            /// Called once for each visual hit. It always returns Continue, so every visual under
            /// the lasso is visited. Each hit is lifted to its nearest MapItem ancestor, and hidden
            /// items are ignored.
            /// </summary>
            internal HitTestResultBehavior OnHitTestResult(HitTestResult result)
            {
                var frameworkElement = result.VisualHit as FrameworkElement;
                MapItem mapItem = frameworkElement?.FindAncestor<MapItem>();

                if (mapItem != null && mapItem.IsVisible)
                {
                    // A cluster counts as a whole, with no centre test. Every linked MOEntity and
                    // MOTileLayout inside it is added, skipping ids the lists already hold.
                    if (mapItem is Cluster)
                    {
                        Cluster cluster = mapItem as Cluster;
                        itemsHit.AddRange(cluster.Items.OfType<MOEntity>().Where(x => x.Link.HasValue && this.itemsHit.All(elem => elem != x.Link.Value)).Select(x => x.Link.Value));
                        layoutsHit.AddRange(cluster.Items.OfType<MOTileLayout>().Where(x => x.Link.HasValue && this.layoutsHit.All(g => x.Link.HasValue && g != x.Link.Value)).Select(x => x.Link.Value));
                    }
                    else if (mapItem is EntityMapItem)
                    {
                        var entityMapItem = mapItem as EntityMapItem;

                        // Hit test the center of the item against the lasso.
                        var pointInCluster = new Point(Canvas.GetLeft(mapItem) + (mapItem.ActualWidth / 2d),
                            Canvas.GetTop(mapItem) + (mapItem.ActualHeight / 2d));

                        // An entity item counts only if its centre lies inside the lasso bounds,
                        // edges included. Example: Left 100 and width 20 give centre X 110, which
                        // passes a lasso at Left 50 with width 60. An unset Canvas Left or Top
                        // yields NaN, which fails every comparison, so the item is not counted.
                        bool isInLasso =
                            pointInCluster.X >= Canvas.GetLeft(mapHost.LassoRectangle) &&
                            pointInCluster.X <= Canvas.GetLeft(mapHost.LassoRectangle) + mapHost.LassoRectangle.ActualWidth &&
                            pointInCluster.Y >= Canvas.GetTop(mapHost.LassoRectangle) &&
                            pointInCluster.Y <= Canvas.GetTop(mapHost.LassoRectangle) + mapHost.LassoRectangle.ActualHeight;

                        if (isInLasso)
                        {
                            // Tile layouts go to layoutsHit and other entities to itemsHit, each
                            // without duplicates.
                            if (mapItem is TileLayout)
                            {
                                if (layoutsHit.All(x => x != entityMapItem.EntityId))
                                {
                                    layoutsHit.Add(entityMapItem.EntityId);
                                }
                            }
                            else
                            {
                                if (itemsHit.All(x => x != entityMapItem.EntityId))
                                {
                                    itemsHit.Add(entityMapItem.EntityId);
                                }
                            }
                        }
                    }
                }

                return HitTestResultBehavior.Continue;
            }
        }

        #endregion Private methods
    }
}
