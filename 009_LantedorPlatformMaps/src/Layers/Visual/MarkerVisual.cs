/*
 * Base of the visuals of imported KML shapes: it keeps the shape and the map object it belongs to,
 * names its layer, and shows the shape's name and description (IVisualIdentity). The points are drawn
 * scaled into the element's bounds, latitude growing upwards, so the engine can stretch the element
 * over the shape's extent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Geometry;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.Platform.Maps.Layers.Visual
{
    public abstract class MarkerVisual : FrameworkElement, IMapObjectView, IVisualIdentity
    {
        protected MarkerVisual(MapMarker marker, IMapObject mapObject)
        {
            Marker = marker;
            MapObject = mapObject;
        }

        public MapMarker Marker { get; }

        public IMapObject MapObject { get; }

        public Guid LayerId { get; set; }

        public string LayerName { get; set; }

        string IVisualIdentity.Name => Marker.Name;

        public string Description => Marker.Description;

        public Guid UniqueId => MapObject.Guid;

        public Guid Id => MapObject.Guid;

        public bool IsSelected { get; set; }

        public bool IsEvent { get; set; }

        public Coordinate Location => new Coordinate(MapObject.Latitude, MapObject.Longitude);

        public Rect DesiredPosition { get; private set; } = Rect.Empty;

        public Lantedor.Mapping.Interface.IMapEngine MapEngine { get; private set; }

        /// <summary>
        /// Stretches the element over the pixels of the shape's extent.
        /// </summary>
        public void Reposition(Lantedor.Mapping.Interface.IMapEngine mapEngine)
        {
            MapEngine = mapEngine;
            if (mapEngine == null || Marker.Points.Count == 0)
            {
                return;
            }
            Point? topLeft = mapEngine.CoordinateToPixel(new Coordinate(Marker.Points.Max(p => p.Latitude), Marker.Points.Min(p => p.Longitude)));
            Point? bottomRight = mapEngine.CoordinateToPixel(new Coordinate(Marker.Points.Min(p => p.Latitude), Marker.Points.Max(p => p.Longitude)));
            if (topLeft.HasValue && bottomRight.HasValue)
            {
                DesiredPosition = new Rect(topLeft.Value, bottomRight.Value);
                Width = Math.Max(DesiredPosition.Width, 1);
                Height = Math.Max(DesiredPosition.Height, 1);
                System.Windows.Controls.Canvas.SetLeft(this, DesiredPosition.X);
                System.Windows.Controls.Canvas.SetTop(this, DesiredPosition.Y);
                InvalidateVisual();
            }
        }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, IMapInstance mapInstance)
        {
            MapObject.Initialize(workspace?.Proxy);
        }

        public void Update(EventUpdateData updateData)
        {
            ApplyVisibility();
        }

        public void Invalidate(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            Reposition(MapEngine);
        }

        /// <summary>
        /// A shape of an imported layer shows no notification.
        /// </summary>
        public void HideNotification()
        {
        }

        public void HideAllNotification()
        {
            MapObject.Fields = null;
        }

        public bool IsClustered { get; set; }

        /// <summary>
        /// True when part of the shape lies in the area the engine shows.
        /// </summary>
        public bool InViewArea => ViewArea == null || (MapObject as IMultiplePoints)?.IsPartOfArea(ViewArea.Value) != false;

        /// <summary>
        /// The area the map shows, set by the layer that holds the visual.
        /// </summary>
        public Lantedor.Mapping.Interface.LatLngRectangle? ViewArea { get; set; }

        public void ApplyVisibility()
        {
            Visibility = IsClustered || !InViewArea ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// True when the change concerns the entity the shape's map object links to (imported shapes link to none).
        /// </summary>
        public bool IsUpdateRequired(EventUpdateData updateData)
        {
            return updateData != null && MapObject.Link.HasValue && updateData.EntityGuid == MapObject.Link.Value;
        }

        public IEnumerable<PrefetchQueryData> Prefetch()
        {
            return MapObject.Prefetch();
        }

        public IEnumerable<PrefetchQueryData> PrefetchExtended(IDatastoreProxy proxy)
        {
            return Prefetch();
        }

        /// <summary>
        /// Position of a coordinate of the shape inside the element.
        /// </summary>
        protected Point ToLocal(Coordinate coordinate)
        {
            double minLatitude = Marker.Points.Min(p => p.Latitude);
            double maxLatitude = Marker.Points.Max(p => p.Latitude);
            double minLongitude = Marker.Points.Min(p => p.Longitude);
            double maxLongitude = Marker.Points.Max(p => p.Longitude);
            double width = maxLongitude - minLongitude;
            double height = maxLatitude - minLatitude;
            return new Point(
                width > 0 ? (coordinate.Longitude - minLongitude) / width * ActualWidth : ActualWidth / 2,
                height > 0 ? (maxLatitude - coordinate.Latitude) / height * ActualHeight : ActualHeight / 2);
        }

        protected static Color ToColor(int? argb, Color defaultColor)
        {
            if (!argb.HasValue)
            {
                return defaultColor;
            }
            int value = argb.Value;
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }
    }
}
