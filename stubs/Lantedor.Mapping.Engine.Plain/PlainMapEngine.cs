// Stand-in for a map engine (the engines are not here): shows a map on the square grid of 256-pixel tiles of a zoom
// level, through the projection of its tiles provider (a GMap provider, such as the map module's tiles provider), or
// the Mercator projection of the world without one. It keeps a centre and a zoom level, converts between coordinates
// and the pixels of the control, pans with the mouse and draws the provider's tiles as they arrive.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.Projections;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Mapping.Engine.Plain
{
    /// <summary>
    /// Holds the view as a centre coordinate and a zoom between 0 and 22, and uses the zoom rounded
    /// to the nearest whole level for every projection. Coordinates are placed through the
    /// Provider's projection when it is a GMapProvider, else through a Mercator projection. Each
    /// pixel conversion measures from the centre's pixel, which sits in the middle of the control.
    /// Setting the area or the zoom, panning or resizing redraws the map and raises ViewChanged;
    /// dragging with the left button pans by the mouse's movement. OnRender draws only a grey
    /// background without a GMapProvider. Otherwise it draws the cached tiles that fall in the
    /// control, and for a tile not yet seen it stores a null entry under the lock and fetches the
    /// tile on a worker thread. That thread stores the frozen image and asks the dispatcher to
    /// redraw.
    /// </summary>
    [MappingType(MappingType.Unknown, "7C1E5B2A-94D3-4F60-8A1B-3E2D5C6F7A89")]
    public class PlainMapEngine : FrameworkElement, IMapEngine
    {
        private const int MaxZoom = 22;

        private static readonly PureProjection s_world = new MercatorProjection();

        private readonly Dictionary<Tuple<long, long, int>, ImageSource> m_tiles = new Dictionary<Tuple<long, long, int>, ImageSource>();
        private Coordinate m_center = new Coordinate(0, 0);
        private double m_zoom = 2;
        private Point? m_dragStart;

        public PlainMapEngine()
        {
            ClipToBounds = true;
            Loaded += (sender, e) =>
            {
                IsMapLoaded = true;
                Ready?.Invoke(this, EventArgs.Empty);
            };
            SizeChanged += (sender, e) => OnViewChanged();
        }

        public event EventHandler Ready;

        public event EventHandler ViewChanged;

        public event EventHandler<MapMouseEventArgs> MouseUp;

        public bool IsGeoLocalized => true;

        public bool IsMapLoaded { get; private set; }

        public bool IsPanning => m_dragStart.HasValue;

        public IMapGeoReference GeoReference => null;

        public IMapProvider Provider { get; set; }

        private PureProjection Projection => (Provider as GMapProvider)?.Projection ?? s_world;

        private int Level => (int)Math.Round(m_zoom);

        public double GetZoomLevel()
        {
            return m_zoom;
        }

        public double GetMaxZoomLevel()
        {
            return MaxZoom;
        }

        public double GetScale()
        {
            return 1;
        }

        /// <summary>
        /// Meters per pixel at a latitude, at the zoom level shown.
        /// </summary>
        public double GetScale(double latitude)
        {
            return 156543.03392 * Math.Cos(latitude * Math.PI / 180) / Math.Pow(2, Level);
        }

        public Point? CoordinateToPixel(Coordinate coordinate)
        {
            if (coordinate.IsEmpty)
            {
                return null;
            }
            GPoint pixel = Projection.FromLatLngToPixel(coordinate.Latitude, coordinate.Longitude, Level);
            GPoint center = Projection.FromLatLngToPixel(m_center.Latitude, m_center.Longitude, Level);
            return new Point(pixel.X - center.X + ActualWidth / 2, pixel.Y - center.Y + ActualHeight / 2);
        }

        public Coordinate PixelToCoordinate(Point pixel)
        {
            GPoint center = Projection.FromLatLngToPixel(m_center.Latitude, m_center.Longitude, Level);
            PointLatLng position = Projection.FromPixelToLatLng((long)(pixel.X - ActualWidth / 2 + center.X), (long)(pixel.Y - ActualHeight / 2 + center.Y), Level);
            return new Coordinate(position.Lat, position.Lng);
        }

        /// <summary>
        /// The pixel of a point of the whole map, (0, 0) its top left and (1, 1) its bottom right.
        /// </summary>
        public Point LogicalToPixel(Point logical)
        {
            GSize size = Projection.GetTileMatrixSizePixel(Level);
            GPoint center = Projection.FromLatLngToPixel(m_center.Latitude, m_center.Longitude, Level);
            return new Point(logical.X * size.Width - center.X + ActualWidth / 2, logical.Y * size.Height - center.Y + ActualHeight / 2);
        }

        public LatLngRectangle GetViewArea(bool refresh)
        {
            return new LatLngRectangle(PixelToCoordinate(new Point(0, 0)), PixelToCoordinate(new Point(ActualWidth, ActualHeight)));
        }

        /// <summary>
        /// Centres the map on the area, at the highest zoom level that shows all of it.
        /// </summary>
        public void SetViewArea(LatLngRectangle viewArea)
        {
            m_center = new Coordinate((viewArea.TopLeft.Latitude + viewArea.BottomRight.Latitude) / 2, (viewArea.TopLeft.Longitude + viewArea.BottomRight.Longitude) / 2);
            int level = MaxZoom;
            while (level > 0)
            {
                GPoint topLeft = Projection.FromLatLngToPixel(viewArea.TopLeft.Latitude, viewArea.TopLeft.Longitude, level);
                GPoint bottomRight = Projection.FromLatLngToPixel(viewArea.BottomRight.Latitude, viewArea.BottomRight.Longitude, level);
                if (Math.Abs(bottomRight.X - topLeft.X) <= ActualWidth && Math.Abs(bottomRight.Y - topLeft.Y) <= ActualHeight)
                {
                    break;
                }
                level--;
            }
            m_zoom = level;
            OnViewChanged();
        }

        public void SetZoomLevel(double zoomLevel)
        {
            m_zoom = Math.Max(0, Math.Min(MaxZoom, zoomLevel));
            OnViewChanged();
        }

        public void Pan(int deltaX, int deltaY)
        {
            m_center = PixelToCoordinate(new Point(ActualWidth / 2 + deltaX, ActualHeight / 2 + deltaY));
            OnViewChanged();
        }

        public void ZoomIn()
        {
            SetZoomLevel(Level + 1);
        }

        public void ZoomOut()
        {
            SetZoomLevel(Level - 1);
        }

        public IMapCanvas GetCurrentCanvas()
        {
            return Parent as IMapCanvas;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            m_dragStart = e.GetPosition(this);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_dragStart.HasValue)
            {
                Point position = e.GetPosition(this);
                Pan((int)(m_dragStart.Value.X - position.X), (int)(m_dragStart.Value.Y - position.Y));
                m_dragStart = position;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            m_dragStart = null;
            ReleaseMouseCapture();
            Point position = e.GetPosition(this);
            MouseUp?.Invoke(this, new MapMouseEventArgs(position, PixelToCoordinate(position)));
        }

        /// <summary>
        /// Draws the tiles of the provider that lie in the control; the tiles not fetched yet are fetched in the
        /// background and drawn when they arrive.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.LightGray, null, new Rect(0, 0, ActualWidth, ActualHeight));
            var provider = Provider as GMapProvider;
            if (provider == null)
            {
                return;
            }
            int level = Level;
            GSize tileSize = Projection.TileSize;
            GSize tiles = Projection.GetTileMatrixSizeXY(level);
            Point origin = LogicalToPixel(new Point(0, 0));
            for (long x = Math.Max(0, (long)(-origin.X / tileSize.Width)); x < tiles.Width && origin.X + x * tileSize.Width < ActualWidth; x++)
            {
                for (long y = Math.Max(0, (long)(-origin.Y / tileSize.Height)); y < tiles.Height && origin.Y + y * tileSize.Height < ActualHeight; y++)
                {
                    var key = Tuple.Create(x, y, level);
                    ImageSource image;
                    bool known;
                    lock (m_tiles)
                    {
                        known = m_tiles.TryGetValue(key, out image);
                        if (!known)
                        {
                            m_tiles[key] = null;
                        }
                    }
                    if (image != null)
                    {
                        drawingContext.DrawImage(image, new Rect(origin.X + x * tileSize.Width, origin.Y + y * tileSize.Height, tileSize.Width, tileSize.Height));
                    }
                    else if (!known)
                    {
                        Fetch(provider, key);
                    }
                }
            }
        }

        private void Fetch(GMapProvider provider, Tuple<long, long, int> key)
        {
            Task.Run(() =>
            {
                using (PureImage tile = provider.GetTileImage(new GPoint(key.Item1, key.Item2), key.Item3))
                {
                    if (tile?.Data == null)
                    {
                        return;
                    }
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new System.IO.MemoryStream(tile.Data.ToArray());
                    image.EndInit();
                    image.Freeze();
                    lock (m_tiles)
                    {
                        m_tiles[key] = image;
                    }
                }
                Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            });
        }

        private void OnViewChanged()
        {
            InvalidateVisual();
            ViewChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
