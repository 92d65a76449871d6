/*
 * Static helpers that the map views use to load data, build menus, work out geometry and set up
 * map servers. The prefetch calls gather query descriptors from map objects or views on a
 * thread-pool thread and remove duplicates. They then load the entities in two datastore passes
 * and report completion through an AsyncResult that the matching End call takes back. Menu
 * building merges the workspace's contextual actions, a new separator and any item-specific
 * entries, then hides redundant separators. Bounds, position and size helpers convert between the
 * engine's logical, pixel and geographic spaces, and tile status files are read and written under
 * a per-map lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Configuration;
using Lantedor.Platform.Maps.ContextualActions;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Platform.Windows.Controls.Maps;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Platform.Maps.Editor;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Windows.Controls;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

namespace Lantedor.Platform.Maps.Helpers
{
    /// <summary>
    /// Helper class for the maps framework
    /// </summary>
    public static class MapsHelper
    {
        /// <summary>
        /// Menu separator style read once, on the first menu built, so that the class itself loads without WPF. It stays
        /// null when no WPF Application exists, and separators are then added without a style.
        /// </summary>
        private static class SeparatorStyle
        {
            internal static readonly Style m_separatorStyle = System.Windows.Application.Current != null ? System.Windows.Application.Current.Resources["PianoGlassMenuSeparator"] as Style : null;
        }
        /// <summary>
        /// Holds one lock object per map id, created on first use by GetMapStatus or SaveMapStatus.
        /// Reads and writes of the same map's status file run one at a time in this process, while
        /// different maps proceed in parallel.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, object> StatusLockMap = new ConcurrentDictionary<Guid, object>();
        /// <summary>
        /// Name of the status document kept inside each map's folder in the tile storage.
        /// </summary>
        private const string StatusFilename = "status.xml";

        // Base folder for the cache of tiles and map state
        public static string CacheFolder { get; private set; } = Path.Combine(Product.MachineApplicationData, "MapsCache");

        // Local zoom setting
        public static int LocalZoomLevel { get; private set; } = 3;

        // Maximum image size for vector map thumbnails
        public static int MaximumImageSizeInPixel { get; private set; } = 0;

        /// <summary>
        /// Static constructor
        /// </summary>
        static MapsHelper()
        {
            // The cast yields null for any configuration that is not a UI configuration, which
            // leaves all three settings at their initializer values.
            var appSetting = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (appSetting != null)
            {
                string cacheFolder = appSetting.Maps.CacheFolder;

                // A missing or empty configured folder keeps the default folder under the machine
                // application data path.
                if (string.IsNullOrEmpty(cacheFolder) == false)
                {
                    CacheFolder = cacheFolder;
                }

                LocalZoomLevel = appSetting.Maps.LocalZoomLevel;
                MaximumImageSizeInPixel = appSetting.Maps.MaximumImageSizeInPixel;
            }
        }

        /// <summary>
        /// Start an asynchronous prefetch.
        /// </summary>
        /// <param name="proxy">A datastore proxy.</param>
        /// <param name="mapObjects">The list of map objects to prefetch.</param>
        /// <param name="callback">Callback delegate.</param>
        /// <param name="state">An <see cref="Object"/> containing state information for this asynchronous request.</param>
        public static IAsyncResult BeginPrefetch(IDatastoreProxy proxy, IList<IMapObject> mapObjects, AsyncCallback callback, object state)
        {
            // The AsyncResult carries the caller's callback and state. It is returned at once, and
            // the worker later completes it either normally or with the caught exception, so the
            // same instance must be passed to EndPrefetch.
            var ar = new AsyncResult(callback, state);

            // mapObjects is enumerated on the pool thread, so the caller must leave the list
            // unchanged until completion is signalled.
            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    // The set drops descriptors that PrefetchQueryData's equality treats as the
                    // same, so two objects asking for one entity produce a single query entry.
                    var prefetechData = new HashSet<PrefetchQueryData>();

                    foreach (var mapElement in mapObjects)
                    {
                        // An object may return null or include null entries; both are skipped.
                        var fetch = mapElement.Prefetch();
                        if (fetch != null)
                        {
                            foreach (var data in fetch)
                            {
                                if (data != null)
                                {
                                    prefetechData.Add(data);
                                }
                            }
                        }
                    }

                    // Runs only after every object has been asked, so one two-pass load covers all
                    // of them.
                    ExecutePrefetch(proxy, prefetechData);
                    ar.Complete();
                }
                catch (Exception ex)
                {
                    // Any failure, including one thrown by an object's Prefetch, is stored in the
                    // result and does not escape the pool thread.
                    ar.Complete(ex);
                }
            });
            return ar;
        }

        /// <summary>
        /// Start an asynchronous prefetch.
        /// </summary>
        /// <param name="proxy">A datastore proxy.</param>
        /// <param name="views">The list of map object views to prefetch.</param>
        /// <param name="callback">Callback delegate.</param>
        /// <param name="state">An <see cref="Object"/> containing state information for this asynchronous request.</param>
        public static IAsyncResult BeginPrefetch(IDatastoreProxy proxy, IList<IMapObjectView> views, AsyncCallback callback, object state)
        {
            // Same flow as the map-object overload, except that the descriptors come from views.
            var ar = new AsyncResult(callback, state);

            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    var prefetechData = new HashSet<PrefetchQueryData>();

                    foreach (var view in views)
                    {
                        // Null results and null entries from a view are ignored, as in the other
                        // overload.
                        var fetch = view.Prefetch();
                        if (fetch != null)
                        {
                            foreach (var data in fetch)
                            {
                                if (data != null)
                                {
                                    prefetechData.Add(data);
                                }
                            }
                        }
                    }

                    // The combined load runs once for all views; completion is signalled only
                    // after it returns.
                    ExecutePrefetch(proxy, prefetechData);
                    ar.Complete();
                }
                catch (Exception ex)
                {
                    ar.Complete(ex);
                }
            });
            return ar;
        }

        /// <summary>
        /// Finish an asynchronous prefetch.
        /// </summary>
        /// <param name="ar">The asynchronous result associated with this command.</param>
        public static void EndPrefetch(IAsyncResult ar)
        {
            // An IAsyncResult not created by the Begin methods here is ignored without error.
            var res = ar as AsyncResult;
            if (res != null)
            {
                res.EndInvoke();
            }
        }

        /// <summary>
        /// Start an asynchronous extended prefetch.
        /// </summary>
        /// <param name="proxy">A datastore proxy.</param>
        /// <param name="views">The list of map object views to prefetch.</param>
        /// <param name="callback">Callback delegate.</param>
        /// <param name="state">An <see cref="Object"/> containing state information for this asynchronous request.</param>
        public static IAsyncResult BeginPrefetchExtended(IDatastoreProxy proxy, IList<IMapObjectView> views, AsyncCallback callback, object state)
        {
            // Differs from BeginPrefetch only in calling PrefetchExtended with the proxy, which
            // lets each view read from the datastore on the pool thread before the combined load.
            var ar = new AsyncResult(callback, state);

            ThreadPool.QueueUserWorkItem(a =>
            {
                try
                {
                    var prefetechData = new HashSet<PrefetchQueryData>();

                    foreach (var view in views)
                    {
                        // The proxy is shared with every view and then with ExecutePrefetch, all
                        // on this one worker thread.
                        var fetch = view.PrefetchExtended(proxy);
                        if (fetch != null)
                        {
                            foreach (var data in fetch)
                            {
                                if (data != null)
                                {
                                    prefetechData.Add(data);
                                }
                            }
                        }
                    }

                    ExecutePrefetch(proxy, prefetechData);
                    ar.Complete();
                }
                catch (Exception ex)
                {
                    ar.Complete(ex);
                }
            });
            return ar;
        }

        /// <summary>
        /// Finish an asynchronous extended prefetch.
        /// </summary>
        /// <param name="ar">The asynchronous result associated with this command.</param>
        public static void EndPrefetchExtended(IAsyncResult ar)
        {
            // As with EndPrefetch, any other IAsyncResult type is ignored.
            var res = ar as AsyncResult;
            if (res != null)
            {
                res.EndInvoke();
            }
        }

        /// <summary>
        /// Gets list of map menu items for a given map item (MapItem)
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="mapInstance">Map instance</param>
        /// <param name="mapItem">MapItem for which we want to list available menu items</param>
        /// <param name="entity">Item entity</param>
        /// <returns>List of menu item controls</returns>
        public static IList<Control> BuildMenuItems(IWorkspace workspace, IMapInstance mapInstance, MapItem mapItem, Guid entity)
        {
            // A null item gives an empty list without consulting the contextual actions service.
            if (mapItem == null)
            {
                return new List<Control>();
            }

            // Anchors the menu at the item's own location.
            return BuildMenuItems(workspace, mapInstance, mapItem, entity, mapItem.Location);
        }

        /// <summary>
        /// The order is: contextual actions for the location, the separator that BuildMenuItemsImp
        /// adds after them, then the item's own entries. Separator handling runs once, on the
        /// finished list.
        /// </summary>
        public static IList<Control> BuildMenuItems(IWorkspace workspace, IMapInstance mapInstance, MapItem mapItem, Guid entity, Coordinate location)
        {
            // The list stays empty for a null item, and no separator handling is done.
            var menuItems = new List<Control>();

            if (mapItem != null)
            {
                menuItems.AddRange(BuildMenuItemsImp(workspace, mapInstance, location, entity, mapItem.IsInDesignerMode, mapItem));

                // Item specific menu options
                var specificItems = mapItem.AppendContextMenuItems();

                if (specificItems != null)
                {
                    // Null entries returned by the item are dropped before they reach the menu.
                    menuItems.AddRange(specificItems.OfType<Control>());
                }

                // Called after both groups are in the list, so it sees the final order of items
                // and separators.
                ContextMenuHelper.HideUselessSeparators(menuItems, true);
            }

            return menuItems;
        }

        /// <summary>
        /// Gets list of map menu items for a given map item
        /// </summary>
        /// <param name="workspace">Workspace</param>
        /// <param name="mapInstance">Map instance</param>
        /// <param name="location">Menu location</param>
        /// <param name="entityId">Item entity</param>
        /// <param name="editMode">Edit mode</param>
        /// <param name="target">Menu target</param>
        /// <returns>List of menu item controls</returns>
        public static IList<Control> BuildMenuItems(IWorkspace workspace, IMapInstance mapInstance, Coordinate location, Guid entityId, bool editMode, UIElement target)
        {
            // Unlike the MapItem overloads, nothing item-specific is added, so the list holds only
            // the contextual actions and their separator.
            IList<Control> menuItems = BuildMenuItemsImp(workspace, mapInstance, location, entityId, editMode, target);

            // The cast targets the non-generic IList that the helper takes; the List<Control>
            // built by BuildMenuItemsImp implements it.
            ContextMenuHelper.HideUselessSeparators((System.Collections.IList)menuItems, true);

            return menuItems;
        }

        /// <summary>
        /// Asks the workspace's contextual actions service for entries that match a context made
        /// from the target, the map id, the location, the visible area, the entity, the edit mode
        /// and the mapping engine. Returns an empty list when the map instance is null or does not
        /// implement IMapHost.
        /// </summary>
        private static IList<Control> BuildMenuItemsImp(IWorkspace workspace, IMapInstance mapInstance, Coordinate location, Guid entityId, bool editMode, UIElement target)
        {
            var menuItems = new List<Control>();
            if (mapInstance == null)
            {
                return menuItems;
            }

            // Passed into the context so that actions can depend on which mapping engine drives
            // this map.
            Guid mappingEngineIdentifier = MappingHelper.GetMappingIdentifier(mapInstance.MapEngine);

            // Standard menu options
            var mapHost = mapInstance as IMapHost;
            if (mapHost != null)
            {
                // The workspace must also implement Workspace.IWorkspace; if it does not, this
                // cast throws InvalidCastException.
                var actionService = ((Workspace.IWorkspace)workspace).Services.Get<IContextualActionsService>();
                var context = new MapContextualActionContext(target, mapHost.MapId, location,
                    mapHost.ViewArea, entityId.ObjectToList(), editMode, mappingEngineIdentifier);
                // When the service returns no entries, nothing is added, not even the separator.
                IList<MenuItem> items = actionService.BuildMenuItems(context);
                if (items.Count > 0)
                {
                    menuItems.AddRange(items);
                }

                if (items.Count > 0)
                {
                    // The ContextMenuHelper.HideUselessSeparators method will hide the separators removing them from the Visual Tree hierarchy.
                    // To avoid a InvalidOperationException "Specified Visual is already a child of another visual or the root of a CompositionTarget"
                    // We need to use of a new Separator object at each call.
                    var separator = new Separator();
                    // The style is read once and may be null.
                    separator.Style = SeparatorStyle.m_separatorStyle;
                    menuItems.Add(separator);
                }
            }

            return menuItems;
        }

        /// <summary>
        /// Calculates the bounds of a given map.
        /// </summary>
        /// <param name="mapEngine">One of the IMapEngineInterface instances.</param>
        /// <param name="map">The IMapInterface instance on which to calculate bounds.</param>
        /// <returns>Pixel coordinates of the bounds of the map</returns>
        public static MapItemBounds CalculateItemBounds(IMapEngine mapEngine, IBOMap map)
        {
            // A null engine or map gives null, not empty bounds.
            if (mapEngine == null || map == null)
            {
                return null;
            }

            // Every branch fills GeoBounds in the order upper-left, upper-right, lower-right,
            // lower-left. Bounds holds the pixel form of only those corners the engine can place,
            // so it may have fewer than four points.
            MapItemBounds itemBounds;

            // if map is geo-referenced and is valid
            if (map.GeoReference != null && map.GeoReference.IsValid)
            {
                // convert each corners to pixels and find the upper left, upper right, lower left and lower right corner geographical coords.
                Point ulPoint = mapEngine.LogicalToPixel(new Point(-0.2, -0.2));
                // Measured against the logical square from 0 to 1, the values -0.2 and 1.2 reach
                // 0.2 past each side, so the bounds extend a fifth beyond that square in every
                // direction.
                Point urPoint = mapEngine.LogicalToPixel(new Point(1.2, -0.2));
                Point lrPoint = mapEngine.LogicalToPixel(new Point(1.2, 1.2));
                Point llPoint = mapEngine.LogicalToPixel(new Point(-0.2, 1.2));

                // Calculate bounds of view rectangle on maximum view
                Coordinate uc = mapEngine.PixelToCoordinate(ulPoint);
                // Clamping keeps each corner within latitude -85 to 85 and longitude -180 to 180.
                // For example, a corner at latitude 91.3 and longitude -190 becomes 85, -180.
                uc = new Coordinate(MathHelper.Clamp(uc.Latitude, -85, 85), MathHelper.Clamp(uc.Longitude, -180, 180));
                Coordinate vc = mapEngine.PixelToCoordinate(urPoint);
                vc = new Coordinate(MathHelper.Clamp(vc.Latitude, -85, 85), MathHelper.Clamp(vc.Longitude, -180, 180));
                Coordinate yc = mapEngine.PixelToCoordinate(lrPoint);
                yc = new Coordinate(MathHelper.Clamp(yc.Latitude, -85, 85), MathHelper.Clamp(yc.Longitude, -180, 180));
                Coordinate tc = mapEngine.PixelToCoordinate(llPoint);
                tc = new Coordinate(MathHelper.Clamp(tc.Latitude, -85, 85), MathHelper.Clamp(tc.Longitude, -180, 180));

                itemBounds = new MapItemBounds
                {
                    IsGeolocalized = true,
                    GeoBounds = new List<Coordinate>
                    {
                        uc,
                        vc,
                        yc,
                        tc
                    },
                    Bounds = new List<Point>()
                };

                foreach (var item in itemBounds.GeoBounds)
                {
                    // Corners the engine cannot turn into a pixel are left out of Bounds.
                    Point? pixel = mapEngine.CoordinateToPixel(item);
                    if (pixel.HasValue)
                    {
                        itemBounds.Bounds.Add(pixel.Value);
                    }
                }
            }

            // if map is geo-localized (but not geo-referenced)
            else if (map.GeoLocalized && mapEngine != null)
            {
                // A geo-localized map without a valid geo-reference takes the whole world from
                // latitude -85 to 85 and longitude -180 to 180 as its extent.
                Coordinate uc = new Coordinate(85, -180);
                Coordinate vc = new Coordinate(85, 180);
                Coordinate yc = new Coordinate(-85, 180);
                Coordinate tc = new Coordinate(-85, -180);

                itemBounds = new MapItemBounds
                {
                    IsGeolocalized = true,
                    GeoBounds = new List<Coordinate>
                    {
                        uc,
                        vc,
                        yc,
                        tc
                    },
                    Bounds = new List<Point>()
                };

                // These are the same four corners each time, so their pixel positions depend only
                // on the engine's current view.
                foreach (var item in itemBounds.GeoBounds)
                {
                    Point? pixel = mapEngine.CoordinateToPixel(item);
                    if (pixel.HasValue)
                    {
                        itemBounds.Bounds.Add(pixel.Value);
                    }
                }

                // If the calculate pixels are all NaN, we probably just imported the map. The map hasn't
                // be added to the canvas yet and the mapEngine hasn't recalculated its size. (MapControl.ActualWidth = 0
                // and MapControl.ActualHeight = 0). Set the default bound to avoid crash.
                // This issue happen only on the first use of the System after it has been installed. After restart
                // this situation will no longer happen.
                if (itemBounds.Bounds.Any(p => double.IsNaN(p.X) || double.IsNaN(p.Y)))
                {
                    // The fallback replaces the whole result with the control's pixel rectangle
                    // and sets no geographic corners.
                    itemBounds = GetDefaultBounds(mapEngine);
                }
            }

            // map is not geo-localized or geo-referenced
            else
            {
                // For a plain image map, the extent reaches 256 times 2 to the power MaxZoom from
                // the origin in each direction, stored as latitude and longitude values. For
                // example, MaxZoom 3 gives 256 × 8 = 2048, so the corners are (2048, -2048),
                // (2048, 2048), (-2048, 2048) and (-2048, -2048).
                long maxMapDimension = 1 << map.MaxZoom;
                maxMapDimension *= 256;
                Coordinate uc = new Coordinate(maxMapDimension, -maxMapDimension);
                Coordinate vc = new Coordinate(maxMapDimension, maxMapDimension);
                Coordinate yc = new Coordinate(-maxMapDimension, maxMapDimension);
                Coordinate tc = new Coordinate(-maxMapDimension, -maxMapDimension);

                itemBounds = new MapItemBounds
                {
                    IsGeolocalized = false,
                    GeoBounds = new List<Coordinate>
                    {
                        uc,
                        vc,
                        yc,
                        tc
                    },
                    Bounds = new List<Point>()
                };

                foreach (var item in itemBounds.GeoBounds)
                {
                    Point? pixel = mapEngine.CoordinateToPixel(item);
                    if (pixel.HasValue)
                    {
                        itemBounds.Bounds.Add(pixel.Value);
                    }
                }
            }

            return itemBounds;
        }

        /// <summary>
        /// Returns the control's pixel rectangle, with its corners in the same order that
        /// CalculateItemBounds uses. If the engine is not a FrameworkElement, Bounds is left as the
        /// MapItemBounds constructor sets it. This method never sets IsGeolocalized or GeoBounds.
        /// </summary>
        public static MapItemBounds GetDefaultBounds(IMapEngine mapEngine)
        {
            var itemBounds = new MapItemBounds();
            var mapControl = mapEngine as FrameworkElement;
            if (mapControl != null)
            {
                itemBounds.Bounds = new List<Point>
                {
                    new Point(0, 0),
                    new Point(mapControl.ActualWidth, 0),
                    new Point(mapControl.ActualWidth, mapControl.ActualHeight),
                    new Point(0, mapControl.ActualHeight)
                };
            }
            return itemBounds;
        }

        /// <summary>
        /// A null proxy, a missing system configuration, or no provider marked IsDefault all give
        /// Guid.Empty. When several providers are marked, the first in stored order wins.
        /// </summary>
        public static Guid GetDefaultMapProvider(IDatastoreProxy proxy)
        {
            if (proxy != null)
            {
                IBOSystemConfiguration sysConfig = proxy.EntityManager.SystemConfiguration;
                if (sysConfig != null)
                {
                    // Reads the system's own map management element from the system configuration.
                    List<XmlMapProviderConfiguration> mapproviders = XmlMapManagement.Deserialize(sysConfig.GetSystemConfigElement(SystemConfigurationType.MapManagementEsri, Guids.SystemConfiguration))?.MapProviders;
                    foreach (var configuration in mapproviders ?? Enumerable.Empty<XmlMapProviderConfiguration>())
                    {
                        if (configuration.IsDefault)
                        {
                            return configuration.ProviderId;
                        }
                    }
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Resolves the configured default map id, which may name either an area or a map. For
        /// example, if DefaultMapId names an area whose Map is a geo-localized map M, M's id is
        /// returned. If M is missing or not geo-localized, the role map is tried and its id is
        /// returned whether or not it is geo-localized. When neither map exists, the result is
        /// Guid.Empty.
        /// </summary>
        public static Guid GetDefaultSystemMap(IDatastoreProxy proxy)
        {
            var mapId = Guid.Empty;
            var sysConfig = proxy.EntityManager.SystemConfiguration;
            if (sysConfig != null)
            {
                // A null result from deserialization leaves the result as Guid.Empty.
                var config = XmlMapManagement.Deserialize(sysConfig.GetSystemConfigElement(SystemConfigurationType.MapManagementEsri, Guids.SystemConfiguration));
                if (config != null)
                {
                    // If the map is an area map
                    var area = proxy.EntityManager.GetEntity<IBOArea>(config.DefaultMapId);

                    // Looking up the area first lets an area's id stand in for its map.
                    var map = proxy.EntityManager.GetEntity<IBOMap>(area != null ? area.Map : config.DefaultMapId);

                    if (map == null || !map.GeoLocalized)
                    {
                        // Try the role map
                        map = proxy.EntityManager.GetEntity<IBOMap>(config.DefaultRoleMapId);
                    }
                    if (map != null)
                    {
                        mapId = map.EntityGuid;
                    }
                }
            }
            return mapId;
        }

        /// <summary>
        /// Update an item position using the displayed width/height in the map and its location
        /// </summary>
        public static void SetPosition(MapItem item, PointCollection points, IMapEngine mapEngine)
        {
            if (points == null || mapEngine == null || !points.Any())
            {
                return;
            }

            // Takes the pixel bounding box of the points, converts its top-left and bottom-right
            // corners to coordinates, and writes the centre and the spans to the item. A null
            // engine or an empty or null point collection leaves the item untouched.
            double minX = points.Select(p => p.X).Min();
            double maxX = points.Select(p => p.X).Max();
            double minY = points.Select(p => p.Y).Min();
            double maxY = points.Select(p => p.Y).Max();

            // Abs keeps the sizes non-negative; since min and max are taken separately, the
            // difference is already never negative.
            double width = Math.Abs(maxX - minX);
            double height = Math.Abs(maxY - minY);

            var itemRect = new Rect(minX, minY, width, height);

            Coordinate topLeft = mapEngine.PixelToCoordinate(itemRect.TopLeft);
            Coordinate bottomRight = mapEngine.PixelToCoordinate(itemRect.BottomRight);

            // Example: a top-left at latitude 10, longitude 20 and a bottom-right at latitude 4,
            // longitude 30 give a centre of 7, 25, a RelativeHeight of 6 and a RelativeWidth of
            // 10.
            double latitude = topLeft.Latitude - ((topLeft.Latitude - bottomRight.Latitude) / 2);
            double longitude = topLeft.Longitude + ((bottomRight.Longitude - topLeft.Longitude) / 2);
            double relativeHeight = topLeft.Latitude - bottomRight.Latitude;
            double relativeWidth = bottomRight.Longitude - topLeft.Longitude;

            item.Latitude = latitude;
            item.Longitude = longitude;
            item.RelativeHeight = relativeHeight;
            item.RelativeWidth = relativeWidth;
        }

        /// <summary>
        /// Finds the areas linked to the map through an area page query and keeps only the first.
        /// </summary>
        public static Guid GetArea(IDatastoreProxy proxy, Guid mapId)
        {
            var query = new AccessPointGroupPageQuery(EntityType.Area)
            {
                Links = new List<Guid>
                {
                    mapId
                }
            };

            WFEntityQueryResult result = proxy.EntityManager.ExecuteEntityQuery(query);
            if (result != null)
            {
                // The first id is returned only if it is non-empty and the area entity can
                // actually be loaded; otherwise the result is Guid.Empty.
                Guid areaId = result.Results.FirstOrDefault();
                if (areaId != Guid.Empty && proxy.EntityManager.GetEntity<IBOArea>(areaId) != null)
                {
                    return areaId;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Returns an empty string for a null proxy, an empty id or an entity that cannot be
        /// loaded, so callers never receive null from these checks.
        /// </summary>
        public static string GetEntityName(IDatastoreProxy proxy, Guid entityId)
        {
            if (proxy == null || entityId == Guid.Empty)
            {
                return string.Empty;
            }
            IBOEntity entity = proxy.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity == null)
            {
                return string.Empty;
            }
            return entity.Name;
        }

        /// <summary>
        /// Gets a list of all entities linked to that item (its children, its physical extension etc.)
        /// </summary>
        public static List<Guid> GetLinkedEntities(IDatastoreProxy proxy, Guid entityId)
        {
            // A null proxy or empty id gives an empty list. In every other case the returned list
            // ends up containing entityId itself.
            if (proxy == null || entityId == Guid.Empty)
            {
                return new List<Guid>();
            }

            var links = new List<Guid>();
            IBOEntity entity = proxy.EntityManager.GetEntity<IBOEntity>(entityId);
            if (entity != null)
            {
                // Linked ids are collected according to type; any type not listed adds nothing
                // beyond entityId.
                EntityType type = entity.Type;
                switch (type)
                {
                    case EntityType.Area:
                    {
                        // Areas, doors, intrusion areas and zones each contribute their Children.
                        var area = proxy.EntityManager.GetEntity<IBOArea>(entityId);
                        if (area != null)
                        {
                            links.AddRange(area.Children);
                        }
                        break;
                    }
                    case EntityType.Door:
                    {
                        var door = proxy.EntityManager.GetEntity<IBODoor>(entityId);
                        if (door != null)
                        {
                            links.AddRange(door.Children);
                        }
                        break;
                    }
                    case EntityType.IntrusionArea:
                    {
                        var intrusionArea = proxy.EntityManager.GetEntity<IBOIntrusionArea>(entityId);
                        if (intrusionArea != null)
                        {
                            links.AddRange(intrusionArea.Children);
                        }
                        break;
                    }
                    case EntityType.Zone:
                    {
                        var zone = proxy.EntityManager.GetEntity<IBOZone>(entityId);
                        if (zone != null)
                        {
                            links.AddRange(zone.Children);
                        }
                        break;
                    }
                    case EntityType.CustomEntity:
                    {
                        // For a custom entity, areas and unique devices linked to it are queried.
                        // The first one found is added with its children, but only if it loads as
                        // an entity that supports maps.
                        var query = new AccessPointGroupPageQuery(new[] { EntityType.Area, EntityType.UniqueDevice })
                        {
                            Links = new List<Guid>
                            {
                                entityId
                            }
                        };

                        WFEntityQueryResult result = proxy.EntityManager.ExecuteEntityQuery(query);
                        if (result != null && result.ResultCount > 0)
                        {
                            // Only the first result is used, even when several entities match.
                            var mapId = result.Results.FirstOrDefault();
                            var map = proxy.EntityManager.GetEntity<IBOSupportMaps>(mapId);
                            if (map != null)
                            {
                                links.Add(mapId);
                                links.AddRange(map.Children);
                            }
                        }

                        break;
                    }
                    case EntityType.Unit:
                    case EntityType.Fence:
                    {
                        // Units and fences are both loaded as IBOUnit and contribute their
                        // devices.
                        var customEntity = proxy.EntityManager.GetEntity<IBOUnit>(entityId);
                        if (customEntity != null)
                        {
                            links.AddRange(customEntity.Devices);
                        }

                        break;
                    }
                    case EntityType.Device:
                    {
                        var device = proxy.EntityManager.GetEntity<IBODevice>(entityId);
                        if (device != null)
                        {
                            var translatableDevice = device as ITranslatableBODevice;
                            if (translatableDevice != null)
                            {
                                // The physical parent is added before the device itself.
                                links.Add(translatableDevice.PhysicalParent);
                            }
                            links.Add(entityId);
                        }
                        break;
                    }
                }
            }

            // Makes sure the entity itself is present even when its type added nothing. Only
            // entityId is checked here, so child ids may still repeat.
            if (!links.Contains(entityId))
            {
                links.Add(entityId);
            }

            return links;
        }

        /// <summary>
        /// Return the real display size of a map object view (real size of the thumbnail for intance)
        /// rather than the diplay size of which could be distorted
        /// </summary>
        public static Size GetMapObjectViewRealSize(IMapObjectView view)
        {
            // Starts from the view's rendered size and shrinks one dimension so that it matches
            // the image's aspect ratio.
            var result = new Size(view.ActualWidth, view.ActualHeight);

            var mapItem = view as Items.Map;
            if (mapItem != null)
            {
                ImageSource source = mapItem.Thumbnail;
                if (source != null)
                {
                    double viewRatio = result.Width / result.Height;
                    double sourceRatio = source.Width / source.Height;

                    double resizeRatio = viewRatio / sourceRatio;
                    // A map thumbnail always fits inside the view, so the dimension with the
                    // larger ratio is reduced. Example: a 200×100 view (ratio 2) with a 100×100
                    // thumbnail (ratio 1) gives resizeRatio 2 and a width of 200 / 2 = 100. A
                    // 100×200 view gives resizeRatio 0.5 and a height of 200 × 0.5 = 100. Equal
                    // ratios leave the size unchanged.
                    if (viewRatio > sourceRatio)
                    {
                        result.Width = result.Width / resizeRatio;
                    }
                    else if (viewRatio < sourceRatio)
                    {
                        result.Height = result.Height * resizeRatio;
                    }
                }
            }
            else
            {
                // Views that are neither a map nor an ImageItem keep their rendered size.
                ImageItem imageItem = view as ImageItem;
                if (imageItem != null)
                {
                    ImageSource source = imageItem.Source;
                    if (source != null)
                    {
                        double viewRatio = result.Width / result.Height;
                        double sourceRatio = source.Width / source.Height;

                        double resizeRatio = viewRatio / sourceRatio;
                        // Image items are corrected only under Stretch.Uniform; any other stretch
                        // mode keeps the view size.
                        if (imageItem.Stretch == Stretch.Uniform)
                        {
                            if (viewRatio > sourceRatio)
                            {
                                result.Width = result.Width / resizeRatio;
                            }
                            else if (viewRatio < sourceRatio)
                            {
                                result.Height = result.Height * resizeRatio;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Retrieve the tile status xml file
        /// </summary>
        /// <param name="storage">The storage on which to look for the file.</param>
        /// <param name="mapId">The map identifier</param>
        /// <returns>The MapStatusXml instance</returns>
        public static MapStatusXml GetMapStatus(ITilesStorage storage, Guid mapId)
        {
            // The file lives at the map id as 32 hex digits without hyphens, followed by
            // status.xml, inside the storage. The result is null when no file exists; read and
            // deserialization errors reach the caller because nothing here catches them.
            lock (StatusLockMap.GetOrAdd(mapId, x => new object()))
            {
                string statusPath = Path.Combine(mapId.ToString("N"), StatusFilename);
                if (storage.Exists(statusPath))
                {
                    using (Stream stream = storage.GetStream(statusPath, FileAccess.Read))
                    {
                        var reader = XmlReader.Create(stream);
                        var s = new XmlSerializer(typeof(MapStatusXml));
                        return s.Deserialize(reader) as MapStatusXml;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Save tile status xml file
        /// </summary>
        /// <param name="storage">The storage where to find the file.</param>
        /// <param name="mapId">The map identifier</param>
        public static bool SaveMapStatus(ITilesStorage storage, Guid mapId, MapStatusXml status)
        {
            bool result = true;
            // Takes the same per-map lock as GetMapStatus, so a read in this process never
            // overlaps this method writing the same map's file.
            lock (StatusLockMap.GetOrAdd(mapId, x => new object()))
            {
                try
                {
                    string statusPath = Path.Combine(mapId.ToString("N"), StatusFilename);
                    using (Stream stream = storage.GetStream(statusPath, FileAccess.Write))
                    {
                        var ns = new XmlSerializerNamespaces();
                        // Mapping the empty prefix to the empty namespace stops the serializer
                        // from adding its default xsi and xsd namespace declarations.
                        ns.Add("", "");

                        var settings = new XmlWriterSettings
                        {
                            OmitXmlDeclaration = true,
                            Indent = true
                        };
                        // The output has no XML declaration and is indented.
                        XmlWriter writer = XmlWriter.Create(stream, settings);

                        var s = new XmlSerializer(typeof(MapStatusXml));
                        s.Serialize(writer, status, ns);
                    }
                }
                catch
                {
                    // Any exception, whether from opening the stream or from serializing, is
                    // reported as false instead of being thrown.
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Convert tile position to QuadKey
        /// </summary>
        /// <param name="tileX">Horizontal position of the tile in the pyramid.</param>
        /// <param name="tileY">Vertical position of the tile in the pyramid.</param>
        /// <param name="levelOfDetail">Level of detail, from 1 (lowest detail) to 23 (highest detail).</param>
        /// <returns>The tile's QuadKey</returns>
        public static string TileXyToQuadKey(int tileX, int tileY, int levelOfDetail)
        {
            // Builds one digit per level, starting from the highest bit of the tile coordinates. A
            // set X bit adds 1 and a set Y bit adds 2, so each digit is 0 to 3. Example: tileX 3
            // (011), tileY 5 (101) at level 3 give '2' (Y bit only), then '1' (X bit only), then
            // '3' (both), so the result is "213". A level of 0 or less gives an empty string.
            StringBuilder sb = new StringBuilder();
            for (int i = levelOfDetail; i > 0; i--)
            {
                char digit = '0';
                // Bits above levelOfDetail - 1 are never examined.
                int mask = 1 << (i - 1);
                if ((tileX & mask) != 0)
                {
                    digit++;
                }
                if ((tileY & mask) != 0)
                {
                    digit++;
                    digit++;
                }
                sb.Append(digit);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Accepts the id of an entity that supports maps or the id of a map. For an IBOSupportMaps
        /// entity, its Map is looked up; otherwise the id is tried as a map directly. The input is
        /// returned unchanged when no map can be loaded.
        /// </summary>
        public static Guid GetMapId(IDatastoreProxy proxy, Guid apgOrMapId)
        {
            IBOSupportMaps entity = proxy.EntityManager.GetEntity<IBOSupportMaps>(apgOrMapId);
            IBOMap map = proxy.EntityManager.GetEntity<IBOMap>(entity != null ? entity.Map : apgOrMapId);
            if (map != null)
            {
                return map.EntityGuid;
            }
            return apgOrMapId;
        }

        /// <summary>
        /// Gets list of all the ESRI configurations, both server and map.
        /// Will return null if map engine is not present.
        /// </summary>
        /// <param name="workspace">Current workspace.</param>
        /// <param name="localProvidersOnly">Return local configurations only</param>
        /// <returns>List of configurators which should include MapConfigurations and ServerConfigurations.</returns>
        public static List<IMapEngineConfigurer> GetEsriConfigurations(IWorkspace workspace, bool localProvidersOnly)
        {
            // Only a missing proxy gives null; otherwise the result is a list, which may be empty.
            if (workspace.Proxy == null)
            {
                return null;
            }

            List<SystemConfigData> sysConfigsList = workspace.Proxy.EntityManager.SystemConfiguration.GetSystemConfigElements(SystemConfigurationType.MapManagementEsri);

            if (localProvidersOnly)
            {
                // Configuration elements with an empty Owner are treated as local providers.
                sysConfigsList = sysConfigsList.Where(item => item.Owner == Guid.Empty).ToList();
            }

            List<IMapEngineConfigurer> configs = new List<IMapEngineConfigurer>();

            foreach (SystemConfigData data in sysConfigsList)
            {
                // Only the first Esri-type provider of each element is used. An element whose
                // deserialization gives null, or that has no such provider, contributes nothing.
                XmlMapProviderConfiguration configuration = XmlMapManagement.Deserialize(data.Data)?.MapProviders.FirstOrDefault(provider => provider.MappingType == MappingType.Esri);

                if (configuration?.MapServers != null)
                {
                    foreach (XmlMapServer configurations in configuration.MapServers)
                    {
                        IMapEngineConfigurer configurer = null;
                        // GetMapServerType returns only these four values, so every server entry
                        // gets a configurer.
                        switch (GetMapServerType(configurations.ServerUrl))
                        {
                            case MapConfigurationType.ArcGisConfiguration:
                                configurer = new EsriServerConfigurer(configurations.UniqueId);
                                break;
                            case MapConfigurationType.ArcGisPortal:
                                configurer = new EsriPortalConfigurer(configurations.UniqueId);
                                break;
                            case MapConfigurationType.XmlFile:
                                configurer = new EsriXmlConfigurer(configurations.UniqueId, configurations.ServerUrl);
                                break;
                            case MapConfigurationType.SingleMap:
                                configurer = new EsriMapConfigurer(configurations.UniqueId);
                                break;
                        }

                        if (configurer != null)
                        {
                            configurer.Name = configurations.Name;

                            // In the configuration application, every configurer is put into
                            // design mode.
                            if (workspace.ApplicationType == ApplicationType.Config)
                            {
                                configurer.IsInDesignMode = true;
                            }

                            // Name and design mode are set before Initialize receives the URL and
                            // credentials.
                            configurer.Initialize(configurations.ServerUrl, configurations.Username, configurations.Password);
                            configs.Add(configurer);
                        }
                    }
                }
            }

            return configs;
        }

        /// <summary>
        /// Build Toc from given map configuration. This is recursive to include Maps themselves
        /// </summary>
        /// <param name="configuration">Current configuration.</param>
        /// <returns>The tree node children ( Or root if top level)</returns>
        public static List<IMapTreeItem> BuildTreeViewFromConfiguration(List<ISpecificMapConfiguration> configuration)
        {
            // Flattens every layer of every configuration into one list; no nesting is built here.
            // Each item keeps its configuration id. A layer without a URL becomes a Group and one
            // with a URL becomes a MapService.
            var children = new List<IMapTreeItem>();

            foreach (ISpecificMapConfiguration config in configuration)
            {
                foreach (EsriLayer layers in config.Layers)
                {
                    // A null sub-layer collection becomes an empty list. Otherwise the sub-layers
                    // are copied, so changes to the item's list do not alter the layer's
                    // collection.
                    List<VisibleLayer> subLayers = layers.SubLayers == null ? new List<VisibleLayer>() : new List<VisibleLayer>(layers.SubLayers);

                    children.Add(new MapTreeItem(config.Id)
                    {
                        Id = layers.Id,
                        Path = layers.Url,
                        Title = layers.Title,
                        Type = layers.Url == null ? MapTreeItemType.Group : MapTreeItemType.MapService,
                        Opacity = layers.Opacity,
                        RefreshRate = layers.RefreshRateTs,
                        IsLayerRefreshing = layers.IsRefreshingLayer,
                        Priority = layers.ZIndex,
                        IsChecked = layers.IsDisplayed,
                        VisibleLayers = subLayers
                    });
                }
            }

            // Highest ZIndex comes first; items with equal priority keep their input order because
            // OrderByDescending is stable.
            return children.OrderByDescending(i => i.Priority).ToList();
        }

        /// <summary>
        /// Sets all the configurations, including layers, to the given map engine.
        /// </summary>
        /// <param name="workspace">Current workspace.</param>
        /// <param name="mapEngine">Map engine instance.</param>
        /// <param name="localProvidersOnly">Return local configurations only</param>
        public static void ConfigureMapEngine(IWorkspace workspace, IMapEngine mapEngine, bool localProvidersOnly = false)
        {
            // Engines that do not implement IEsriEngine are left untouched.
            if (mapEngine is IEsriEngine esriEngine)
            {
                List<IMapEngineConfigurer> configurers = GetEsriConfigurations(workspace, localProvidersOnly);

                // Configure is skipped when there are no configurers, but the license
                // initialisation below still runs.
                if (configurers != null && configurers.Count > 0)
                {
                    var cfg = new EsriConfiguration(configurers);
                    esriEngine.Configure(cfg);
                }

                try
                {
                    // The license comes from the first Esri provider in the system's own map
                    // management element.
                    XmlMapProviderConfiguration xmlMapManagementConfig = XmlMapManagement.Deserialize(workspace.Proxy.EntityManager.SystemConfiguration.GetSystemConfigElement(SystemConfigurationType.MapManagementEsri, Guids.SystemConfiguration)).MapProviders.FirstOrDefault(m => m.MappingType == MappingType.Esri);
                    if (xmlMapManagementConfig?.ArcGISLicense != null)
                    {
                        var licence = new EsriLicense
                        {
                            ClientId = xmlMapManagementConfig.ArcGISLicense.ClientId,
                            LicenseCode = xmlMapManagementConfig.ArcGISLicense.LicenseCode,
                            LicenseParameters = xmlMapManagementConfig.ArcGISLicense.LicenseParameters
                        };
                        esriEngine.Initialize(licence);
                    }
                    else
                    {
                        // Without license data, the engine is still initialised, with null.
                        esriEngine.Initialize(null);
                    }
                }
                catch (Exception)
                {
                    // Silent fail if ArcGis is not installed.
                }
            }
        }

        /// <summary>
        /// Based on the url string, gets the ESRI map type. If there is any string ending with .xml, it should be ESRI .xml config.
        /// Else, if server url contains arcgis.com, it should be the ESRI portal configuration.
        /// If server url ends with /rest/ or /rest/serives/, it is a ESRI server configuration.
        /// Everthing else will be considered as regular ESRI MAP configuration.
        /// </summary>
        /// <param name="serverUrl">sever URL to test with</param>
        /// <returns>Format of the url.</returns>
        public static MapConfigurationType GetMapServerType(string serverUrl)
        {
            // Tests run in a fixed order: .xml files first, then portals, then REST roots; a null
            // URL and anything unmatched become SingleMap. Every test ignores case. Example: an
            // arcgis.com address ending in /MapServer is not a portal and does not end in a REST
            // form, so it is SingleMap. An address ending in /rest/services/ is
            // ArcGisConfiguration.
            if (serverUrl != null)
            {
                if (serverUrl.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                {
                    return MapConfigurationType.XmlFile;
                }

                // An arcgis.com address counts as a portal only if it neither contains
                // /rest/services nor ends with /mapserver.
                if (serverUrl.ToLowerInvariant().Contains("arcgis.com") &&
                    !(serverUrl.ToLowerInvariant().Contains("/rest/services") || serverUrl.ToLowerInvariant().EndsWith("/mapserver")))
                {
                    return MapConfigurationType.ArcGisPortal;
                }

                // Only the four endings shown count as a REST root; a deeper path below
                // /rest/services falls through to SingleMap.
                if (serverUrl.ToLowerInvariant().EndsWith("/rest") ||
                    serverUrl.ToLowerInvariant().EndsWith("/rest/") ||
                    serverUrl.ToLowerInvariant().EndsWith("/rest/services") ||
                    serverUrl.ToLowerInvariant().EndsWith("/rest/services/"))
                {
                    return MapConfigurationType.ArcGisConfiguration;
                }
            }

            return MapConfigurationType.SingleMap;
        }

        /// <summary>
        /// Returns a fixed layer id for cameras, areas, intrusion areas, unique devices and zones,
        /// and the default layer id for every other type, so all entities of one type share a
        /// layer.
        /// </summary>
        public static Guid GetLayerIdForEntityType(EntityType type)
        {
            switch (type)
            {
                case EntityType.Camera:
                    return new Guid("{A30D01AD-8606-496B-B9E9-2FF61AC4BB00}");
                case EntityType.Area:
                    return new Guid("{9B870E9C-8F7C-4A11-BC65-E7EF4208C305}");
                case EntityType.IntrusionArea:
                    return new Guid("{D73719E6-6D0C-4DDD-8007-58F2D590CC1F}");
                case EntityType.UniqueDevice:
                    return new Guid("{7F338789-1CA7-42E9-98C8-D2BDA91F8390}");
                case EntityType.Zone:
                    return new Guid("{7313624E-9B3E-431F-93D1-B83194FA21E0}");
                default:
                    return Layers.DefaultMapLayers.DefaultId;
            }
        }

        /// <summary>
        /// The first pass loads every requested id as a Node with Valid flags so that its real type
        /// becomes known. The second pass requests each id that loaded again, with that type and
        /// the flags its descriptor asked for. Ids the first pass could not load are skipped. The
        /// sequence is enumerated twice and must yield the same items both times, which the
        /// callers' HashSet does.
        /// </summary>
        private static void ExecutePrefetch(IDatastoreProxy proxy, IEnumerable<PrefetchQueryData> prefetchs)
        {
            // To avoid concatenation of queries, we must issue the query using two separate steps.
            var pageQueryEnt = new EntityGuidQuery();
            foreach (var prefetch in prefetchs)
            {
                pageQueryEnt.AddQuery(prefetch.Guid, EntityType.Node, ValidFlags.Valid);
            }
            proxy.EntityManager.EntityQuery(pageQueryEnt);

            // We then issue the sub-queries.
            var pageQuery = new EntityGuidQuery();
            foreach (var prefetch in prefetchs)
            {
                // Relies on the first query having put the entity into the entity manager.
                var entity = proxy.EntityManager.GetEntity<IBOEntity>(prefetch.Guid);
                if (entity != null)
                {
                    pageQuery.AddQuery(prefetch.Guid, entity.Type, prefetch.Flags);
                }
            }
            proxy.EntityManager.EntityQuery(pageQuery);
        }
    }
}
