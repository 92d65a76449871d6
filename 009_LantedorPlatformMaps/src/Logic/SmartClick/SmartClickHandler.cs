/*
 * Decides which cameras on a map respond to a click and tells each one to act on it. OnSmartClick
 * keeps only field-of-view items that are online or whose owning system type qualifies. It then
 * drops items whose click point is beyond their detection radius, outside their horizontal view
 * when they cannot rotate, or behind a shape that blocks view. Each remaining item receives
 * OnSmartClick, and the returned set holds their entity ids. The tile display choice is made once
 * per click and can switch the active monitor or page.
 */
using System;
using System.Collections.Generic;
using System.Data.Spatial;
using System.Globalization;
using System.Linq;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Common;
using Lantedor.Platform.Maps.Items;
using Lantedor.Platform.Maps.Utils;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors;
using Synergis_Workspace = Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;
using Lantedor.Mapping.Interface.Utils;

namespace Lantedor.Platform.Maps.Logic.SmartClick
{
    public static class SmartClickHandler
    {
        public static HashSet<Guid> OnSmartClick(IWorkspace workspace, IEnumerable<IMapObjectView> mapObjects, SmartClickPosition clickPosition, IBOMap map, IMapEngine mapEngine)
        {
            var itemsDisplayed = new HashSet<Guid>();

            // With no workspace or proxy the privilege check is skipped, so only a proxy that is
            // present can deny the click.
            if (workspace?.Proxy != null && !workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.BasicPtzOperations))
            {
                return itemsDisplayed;
            }

            if (mapObjects == null || clickPosition == null || map == null || mapEngine == null)
            {
                return itemsDisplayed;
            }

            var smartClickCapableObjects = mapObjects.OfType<ISmartClickCapable>().ToList();
            // This is computed before any item qualifies, so its monitor switching happens even
            // when no camera ends up responding.
            var hasCameraInTile = ShouldDisplayCamerasInTile(workspace);
            var objectsBlockingFov = mapObjects.OfType<ShapeItem>().Where(x => x.BlockFieldOfView).ToList();

            foreach (var obj in smartClickCapableObjects)
            {
                // Capable items that are not FieldOfViewMapItem are skipped, because the checks
                // below need its EntityId and IsOnline.
                var fovObj = obj as FieldOfViewMapItem;
                if (fovObj == null)
                {
                    continue;
                }

                var isOnline = fovObj.IsOnline;
                var fovEntity = workspace?.Proxy?.EntityManager.GetEntity<IBOEntity>(fovObj.EntityId);
                if (fovEntity != null)
                {
                    // The OR lets an offline item count as online when its entity's master role
                    // type is the external system type tested here. An online item is never turned
                    // offline by this step.
                    isOnline |= fovEntity.Owners.MasterRoleType == ExternalSystemType.LantedorAsset;
                }

                if (!isOnline)
                {
                    continue;
                }

                var infos = obj.GetSmartClickInformations();
                if (!infos.IsFieldOfViewAvailable || !ItemIsInRange(infos, clickPosition, map, mapEngine))
                {
                    continue;
                }

                // Items with CanRotate skip the view-angle test, so only range and blocking shapes
                // limit them.
                if (!infos.CanRotate && !ClickIsWithinFOV(infos, clickPosition, mapEngine))
                {
                    continue;
                }

                if (AreBlockingItemsBetweenItemAndClick(infos, clickPosition, objectsBlockingFov, mapEngine))
                {
                    continue;
                }

                obj.OnSmartClick(clickPosition, hasCameraInTile);

                itemsDisplayed.Add(fovObj.EntityId);
            }

            return itemsDisplayed;
        }

        /// <summary>
        /// Works in pixel space. The segment from the item to the click is tested against every
        /// edge of every blocking shape, and the first crossed edge that settles the case by
        /// altitude returns the answer.
        /// </summary>
        private static bool AreBlockingItemsBetweenItemAndClick(
            SmartClickInformations infos, SmartClickPosition clickPosition, IEnumerable<ShapeItem> blockingItems, IMapEngine mapEngine)
        {
            // A location the engine cannot convert becomes the point (0,0). This position is
            // reused later with its Y replaced by a height.
            var direction = mapEngine.CoordinateToPixel(new Coordinate(infos.Latitude, infos.Longitude)).GetValueOrDefault();
            var pixelClickPosition = new Point(clickPosition.X, clickPosition.Y);
            var segment = new Segment(direction, pixelClickPosition);

            // The highest shapes are tested first, so a tall shape decides before lower ones can.
            IEnumerable<ShapeItem> sortedItems = blockingItems.OrderByDescending(item => item.Altitude);

            foreach (var blockingShape in sortedItems)            
            {
            
                // Edges are rotated by the shape's Rotation around the shape's own location in
                // pixels.
                var pivot = mapEngine.CoordinateToPixel(new Coordinate(blockingShape.Latitude, blockingShape.Longitude)).GetValueOrDefault();

                for (var i = 0; i < blockingShape.Points.Count; ++i)
                {
                    // Polylines skip the closing edge. With three points, a polyline tests edges
                    // 0-1 and 1-2, while a polygon also tests 2-0.
                    if (i == blockingShape.Points.Count - 1 && blockingShape is PolygonShapeItem && ((PolygonShapeItem)blockingShape).IsPolyline)
                    {
                        continue;
                    }
                    var p1 = blockingShape.Points[i];
                    var p2 = i.Equals(blockingShape.Points.Count - 1) ? blockingShape.Points[0] : blockingShape.Points[i + 1];

                    // Shape points hold longitude in X and latitude in Y, so they are swapped when
                    // passed to Coordinate.
                    var real1 = mapEngine.CoordinateToPixel(new Coordinate(p1.Y, p1.X)).GetValueOrDefault();
                    var real2 = mapEngine.CoordinateToPixel(new Coordinate(p2.Y, p2.X)).GetValueOrDefault();

                    var real1Rotated = GeoTools.GetRotatedPoint(real1, pivot, blockingShape.Rotation);
                    var real2Rotated = GeoTools.GetRotatedPoint(real2, pivot, blockingShape.Rotation);

                    var shapeSegment = new Segment(new Point(real1Rotated.X, real1Rotated.Y), new Point(real2Rotated.X, real2Rotated.Y));

                    if (!segment.GetIntersectionPoint(shapeSegment, out var intersection))
                    {
                        continue;
                    }

                    var itemBlockingHeight = blockingShape.Altitude;
                    var itemHeight = infos.Altitude;

                    // Altitude is ignored when the shape does not use it or stands at least as
                    // high as the item. In that case fixed heights are used, with the blocking
                    // height one below the item height.
                    var defaultsShouldBeApplied = !blockingShape.BlockFieldOfViewUsingAltitude || blockingShape.Altitude >= infos.Altitude;

                    var itemIsContainedInShape = false;
                    if (defaultsShouldBeApplied)
                    {
                        itemHeight = 400;
                        itemBlockingHeight = itemHeight - 1;

                        // A dot separator keeps the WKT text parsable in cultures that write
                        // decimals with a comma, such as 12,5.
                        var converter = new NumberFormatInfo { NumberDecimalSeparator = "." };
                        var dbGeometry = blockingShape.GetDbGeoMetry();
                        if (dbGeometry != null)
                        {
                            var itemPosition = DbGeometry.FromText($"POINT({direction.X.ToString(converter)} {direction.Y.ToString(converter)})", DbGeography.DefaultCoordinateSystemId);

                            itemIsContainedInShape = dbGeometry.Contains(itemPosition);
                        }
                    }

                    // Under the defaults, an item outside the shape is blocked by the first edge
                    // its line crosses.
                    if (defaultsShouldBeApplied && !itemIsContainedInShape)
                    {
                        return true;
                    }                   

                    // A lower shape under the mouse pointer ends the whole test with "not
                    // blocked", even if later shapes would block.
                    if (!itemIsContainedInShape && blockingShape.Shape.IsMouseOver && itemBlockingHeight < itemHeight)
                    {
                        return false;
                    }

                    // FOV Height in Pixel
                    var fieldOfViewOrigin = new Point(direction.X, itemHeight);

                    // Side view: a ray falls from the item at its height to the click at ground
                    // level, and the crossed edge becomes a wall of the blocking height. For
                    // example, with the item at X 100 and height 10, the click at X 0 and a wall
                    // at X 50 of height 6, the ray is at height 5 at the wall, so the view is
                    // blocked.
                    var fieldOfViewSegment = new Segment(fieldOfViewOrigin, new Point(pixelClickPosition.X, 0));
                    shapeSegment = new Segment(new Point(intersection.X, 0), new Point(intersection.X, itemBlockingHeight));

                    if (fieldOfViewSegment.Intersects(shapeSegment))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Measures the bearing from the item to the click and checks that it lies within half of
        /// HFov on either side of the item's Angle, widened by delta on maps that are not
        /// geo-localized.
        /// </summary>
        private static bool ClickIsWithinFOV(SmartClickInformations infos, SmartClickPosition clickPosition, IMapEngine mapEngine)
        {
            Point pos;
            Point target;
            double delta = 0;

            Coordinate geoLocation = mapEngine.PixelToCoordinate(new Point(clickPosition.X, clickPosition.Y));
            if (mapEngine.IsGeoLocalized)
            {
                pos = GeoTools.GeographicToLogical(infos.Latitude, infos.Longitude);
                target = GeoTools.GeographicToLogical(geoLocation.Latitude, geoLocation.Longitude);

                pos.Y = -pos.Y;
                target.Y = -target.Y;
            }
            else
            {
                pos = new Point(infos.Longitude, infos.Latitude);
                target = new Point(geoLocation.Longitude, geoLocation.Latitude);
                // For example, an HFov of 70 allows 35 plus 10, so plus or minus 45 degrees.
                delta = infos.HFov / 7; // Compensate for cursor FOV not being 0
            }

            var segment = new Segment(pos, target);
            double angleShift = segment.GetRotationFromVerticalAxis();

            // The result lands in [-180, 180). With Angle 10 and bearing 350: 10 - 350 + 180 =
            // -160, its absolute value is 160, and minus 180 gives -20, which is inside a 70
            // degree HFov.
            var diff = Math.Abs(infos.Angle - angleShift + 180) % 360 - 180;
            return diff >= -(infos.HFov / 2 + delta) && diff <= (infos.HFov / 2 + delta);
        }

        private static bool ItemIsInRange(SmartClickInformations infos, SmartClickPosition clickPosition, IBOMap map, IMapEngine mapEngine)
        {
            var coordinate = mapEngine.PixelToCoordinate(new Point(clickPosition.X, clickPosition.Y));
            return ItemIsInRange(new Coordinate(infos.Latitude, infos.Longitude), coordinate, infos.DetectionRadius, map, mapEngine);
        }

        private static bool ItemIsInRange(Coordinate coord1, Coordinate coord2, double maxDistance, IBOMap map, IMapEngine mapEngine)
        {
            // A positive ScaleFactor leaves the test to the engine. Otherwise the result of
            // GetDistanceInMeters is compared with the radius, and an equal distance counts as in
            // range.
            if (map.ScaleFactor > 0)
            {
                return GeoTools.IsCoordinateInRange(coord1, coord2, maxDistance, mapEngine);
            }
            return GeoTools.GetDistanceInMeters(coord1.Latitude, coord1.Longitude, coord2.Latitude, coord2.Longitude) <= maxDistance;
        }

        /// <summary>
        /// Returns whether clicked cameras should show in a tile. To reach that answer it may make
        /// another monitor active, switch that monitor's page or open a monitoring task there.
        /// </summary>
        private static bool ShouldDisplayCamerasInTile(Synergis_Workspace.IWorkspace workspace)
        {
            if (workspace != null)
            {
                if (workspace.IsMultipleMonitor)
                {
                    var mapPage = workspace.ActiveMonitor.ActivePage as IMappingPage;
                    // Switching only happens when the active page is a map page, or a mapping page
                    // in Operation mode.
                    if (mapPage != null && (mapPage.CanvasMode == CanvasMode.Operation || mapPage is IMapPage))
                    {
                        var monitorsExceptActiveOne = workspace.Monitors.Where(monitor => monitor != workspace.ActiveMonitor);
                        var monitors = monitorsExceptActiveOne as Synergis_Workspace.Monitors.IMonitor[] ?? monitorsExceptActiveOne.ToArray();
                        if (monitors.Any())
                        {
                            foreach (var synergisMonitor in monitors)
                            {
                                // The first other monitor holding a monitor page becomes active,
                                // with that page shown.
                                var monitorPage = synergisMonitor.Pages.OfType<IMonitorPage>().FirstOrDefault();
                                if (monitorPage != null)
                                {
                                    workspace.ActiveMonitor = synergisMonitor;
                                    workspace.ActiveMonitor.ActivePage = monitorPage;
                                    return true;
                                }
                            }

                            // Otherwise, if the first other monitor also implements the second
                            // IMonitor interface and a page service exists, a Monitoring task is
                            // created on it and it becomes active.
                            var epsilonMonitor = monitors.FirstOrDefault() as Lantedor.Epsilon.Common.Interfaces.Monitors.IMonitor;
                            if (epsilonMonitor != null)
                            {
                                var pageService = workspace.Services.Get<IPageService>();
                                if (pageService != null)
                                {
                                    pageService.CreateTask(Lantedor.Epsilon.Common.Interfaces.Tasks.TaskGuids.Monitoring, epsilonMonitor.Id);
                                    workspace.ActiveMonitor = epsilonMonitor;
                                    return true;
                                }
                            }
                        }
                    }

                    // Without switching, a multi-monitor workspace shows tiles only when the
                    // active page is already a monitor page.
                    if (workspace.ActiveMonitor.ActivePage is IMonitorPage)
                    {
                        return true;
                    }
                }
                else
                {
                    var monitor = workspace.ActiveMonitor;
                    if (monitor != null)
                    {
                        // Single monitor: a map page never shows tiles, and a monitor page does
                        // unless it is also a mapping page in Operation mode.
                        if (monitor.ActivePage is IMapPage)
                        {
                            return false;
                        }

                        if (monitor.ActivePage is IMonitorPage)
                        {
                            var mapPage = workspace.ActiveMonitor.ActivePage as IMappingPage;
                            if (mapPage != null && mapPage.CanvasMode == CanvasMode.Operation)
                            {
                                return false;
                            }
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
