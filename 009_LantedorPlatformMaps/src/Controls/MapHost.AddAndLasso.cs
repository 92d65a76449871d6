/*
 * Part of MapHost that feeds new map objects into clustering, marks layers that hold alarm
 * content, and gathers the ids caught by a lasso.
 * Add appends to the shared m_staticMapObjects list and passes only the objects
 * returned by GetMapObjectsInView to m_mapItemsDisplayOptimizer. It then either refreshes alarm
 * notifications or queues deselection of non-alarm views. ZoomOnView itself is in MapHost.ZoomAndKeyboard.cs.
 * LassoHitTestCollector is a
 * hit-test callback whose lists fill with entity and layout ids.
 */
namespace Lantedor.Platform.Maps.Controls
{
    #region Using Directives

    using Lantedor.Geometry;
    using Lantedor.Mapping;
    using Lantedor.Mapping.Interface;
    using Lantedor.Net;
    using Lantedor.Platform;
    using Lantedor.Platform.Common;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Interfaces.Video;
    using Lantedor.Platform.Maps.Configuration;
    using Lantedor.Platform.Maps.Items;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Security;
    using Lantedor.Sentinel.Common.Interfaces.Services;
    using Lantedor.Synergis.Common;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Threading.Tasks;
    using Lantedor.Windows.Controls;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Monitors;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
    using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
    using Lantedor.Mapping.Layers;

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
        public async Task Add(IList<IMapObject> mapObjects)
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
        /// Deselects the selected views that show no alarm, closing their tiles, so that the
        /// triggered alarm keeps the focus.
        /// </summary>
        private void UnselectViewsWithoutAlarmSupport()
        {
            foreach (IMapObjectView view in m_currentlySelected.Where(v => !(v is IAlarmSupport)).ToList())
            {
                HideTile(view, true);
                m_geographicMapCanvas?.SelectedItems?.Remove(view);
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
