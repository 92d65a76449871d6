/*
 * Reads a KML file into map layers through KmlFileParser's events and prints each layer's symbols,
 * with their Mercator pixels at zoom 12, and its lines. When no path is given, it uses the
 * built-in sample written to the temp folder. The imported points then go through clustering,
 * which gets a fixed-zoom MercatorEngine for its coordinate-to-pixel conversion. Finally the
 * program logs on to the in-process directory, loads the map module's object provider and builder
 * service into a workspace made over HostWorkspace, and queries the map objects of one site plan
 * within a rectangle around the campus.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using GMap.NET;
using Lantedor.DirectoryServer;
using Lantedor.Geometry;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Kml;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Logic;
using Lantedor.Platform.Maps.Logic.Cluster;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Platform.Maps.Tiles;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Modules.Loaders;
using Lantedor.Workspace.Services;
using IMapObject = Lantedor.Platform.Interfaces.Maps.IMapObject;

namespace PlatformMapsExample
{
    static class Program
    {
        /// <summary>
        /// At zoom 12 the world is 256 × 4096 = 1,048,576 pixels wide, so the 0.0002° between Gate
        /// and Lobby is about 0.6 pixel, while Depot is about 0.17°, or roughly 495 pixels, to the
        /// east. This is the sample's near pair and its far point.
        /// </summary>
        const string Sample = @"<kml xmlns='http://www.opengis.net/kml/2.2'><Document><name>Campus</name>
  <Style id='road'><LineStyle><color>ff0000ff</color><width>3</width></LineStyle></Style>
  <Folder><name>Buildings</name>
    <Placemark><name>Gate</name><Point><coordinates>-73.5700,45.5010</coordinates></Point></Placemark>
    <Placemark><name>Lobby</name><Point><coordinates>-73.5702,45.5011</coordinates></Point></Placemark>
    <Placemark><name>Depot</name><Point><coordinates>-73.4000,45.6000</coordinates></Point></Placemark>
    <Placemark><name>Road</name><styleUrl>#road</styleUrl><LineString><coordinates>-73.57,45.50 -73.40,45.60</coordinates></LineString></Placemark>
  </Folder></Document></kml>";

        /// <summary>
        /// The printing and MercatorEngine both use this one value, so the pixels printed for each
        /// symbol match the ones clustering sees.
        /// </summary>
        const int Zoom = 12;

        /// <summary>
        /// What this host's workspace offers the map module: the directory's proxy and the services.
        /// </summary>
        sealed class HostWorkspace
        {
            /// <summary>
            /// The workspace made by MemberDispatchProxy over this object answers the module's
            /// calls from these two members.
            /// </summary>
            public IDatastoreProxy Proxy { get; set; }

            public ServiceCollection Services { get; } = new ServiceCollection();
        }

        /// <summary>
        /// A map engine that shows the world on the Mercator tile grid of one zoom level.
        /// </summary>
        sealed class MercatorEngine : IMapEngine
        {
            /// <summary>
            /// Everything the engine reports is fixed: the whole world as the view, one zoom level,
            /// scale 1 and no geo-reference.
            /// </summary>
            public bool IsGeoLocalized => true;
            public bool IsMapLoaded => true;
            public bool IsPanning => false;
            public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IMapGeoReference GeoReference => null;
            public IMapProvider Provider { get; set; }
            public Point LogicalToPixel(Point logical) => logical;
            public double GetScale() => 1;
            public double GetScale(double latitude) => 1;
            public double GetZoomLevel() => Zoom;
            public double GetMaxZoomLevel() => Zoom;
            public LatLngRectangle GetViewArea(bool refresh) => new LatLngRectangle(90, -180, -90, 180);
            /// <summary>
            /// Every call that would change the view or the zoom throws, because this engine has a
            /// single view.
            /// </summary>
            public void SetViewArea(LatLngRectangle viewArea) => throw new NotSupportedException("a fixed view");
            public void SetZoomLevel(double zoomLevel) => throw new NotSupportedException("a fixed zoom level");
            public void Pan(int deltaX, int deltaY) => throw new NotSupportedException("a fixed view");
            public void ZoomIn() => throw new NotSupportedException("a fixed zoom level");
            public void ZoomOut() => throw new NotSupportedException("a fixed zoom level");
            public IMapCanvas GetCurrentCanvas() => null;
            /// <summary>
            /// The engine has no canvas, so these events never fire; subscribing does nothing.
            /// </summary>
            public event EventHandler Ready { add { } remove { } }
            public event EventHandler ViewChanged { add { } remove { } }
            public event EventHandler<MapMouseEventArgs> MouseUp { add { } remove { } }

            public Coordinate PixelToCoordinate(Point pixel)
            {
                // The casts to long drop any fractional part of the pixel before it is projected
                // back.
                PointLatLng position = NonRestrictedMercatorProjection.Instance.FromPixelToLatLng((long)pixel.X, (long)pixel.Y, Zoom);
                return new Coordinate(position.Lat, position.Lng);
            }

            public Point? CoordinateToPixel(Coordinate coordinate)
            {
                // Always returns a point; the nullable return never holds null here.
                GPoint pixel = NonRestrictedMercatorProjection.Instance.FromLatLngToPixel(coordinate.Latitude, coordinate.Longitude, Zoom);
                return new Point(pixel.X, pixel.Y);
            }
        }

        /// <summary>
        /// An imported point as a map object that can be clustered.
        /// </summary>
        sealed class Pin : MapObject
        {
            public Pin(string name, double latitude, double longitude)
            {
                Name = name;
                Latitude = latitude;
                Longitude = longitude;
            }

            public string Name { get; }
            /// <summary>
            /// Every pin has the same empty type id.
            /// </summary>
            public override Guid Type => Guid.Empty;
            /// <summary>
            /// Pins have no view, so any code that asks for one throws.
            /// </summary>
            public override Lantedor.Platform.Interfaces.Maps.IMapObjectView CreateView() => throw new NotSupportedException("no views without WPF");
        }

        static int Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "campus.kml");
            // The sample is written only when no path is given, and it overwrites any campus.kml
            // already in the temp folder.
            if (args.Length == 0)
            {
                File.WriteAllText(path, Sample);
            }

            var layers = new List<MapLayer>();
            var parser = new KmlFileParser();
            // Only layers arrive through LayerCreated; symbols, lines and polygons are added to
            // the layer their event names, so a layer's lists fill only through these handlers.
            parser.LayerCreated += (s, e) => layers.Add(e.Layer);
            parser.SymbolCreated += (s, e) => e.Layer.MapSymbols.Add(e.MapObject);
            parser.LineCreated += (s, e) => e.Layer.MapLines.Add(e.MapObject);
            parser.PolygonCreated += (s, e) => e.Layer.MapPolygons.Add(e.MapObject);
            // A file that fails to parse ends the program with exit code 1 before anything is
            // printed.
            if (!parser.Parse(path))
            {
                return 1;
            }

            var pins = new List<IMapObject>();
            foreach (MapLayer layer in layers)
            {
                Console.WriteLine("Layer {0}: {1} symbol(s), {2} line(s), {3} polygon(s)", layer.Name, layer.MapSymbols.Count, layer.MapLines.Count, layer.MapPolygons.Count);
                foreach (MapSymbol symbol in layer.MapSymbols)
                {
                    // This is the same projection and zoom that MercatorEngine.CoordinateToPixel
                    // uses.
                    GPoint pixel = NonRestrictedMercatorProjection.Instance.FromLatLngToPixel(symbol.Latitude, symbol.Longitude, Zoom);
                    Console.WriteLine("  {0} at {1:F4}, {2:F4}: pixel {3},{4} of zoom {5}", symbol.Name, symbol.Latitude, symbol.Longitude, pixel.X, pixel.Y, Zoom);
                    // Only symbols become pins; lines and polygons take no part in clustering.
                    pins.Add(new Pin(symbol.Name, symbol.Latitude, symbol.Longitude));
                }
                foreach (MapLine line in layer.MapLines)
                {
                    Console.WriteLine("  line {0}: {1} point(s), width {2}, color #{3:X8}", line.Name, line.Points.Count, line.Width, line.Color);
                }
            }

            // Each result is either an MOCluster or a single input; the cast to Pin assumes that
            // every result that is not a cluster is one of the pins.
            foreach (IMapObject result in ClusteringHandler.Clusterize(Dispatcher.CurrentDispatcher, pins, new MercatorEngine(), CancellationToken.None))
            {
                var cluster = result as MOCluster;
                Console.WriteLine(cluster != null
                    ? string.Format("Cluster of {0} at {1:F4}, {2:F4}: {3}", cluster.Items.Count(), cluster.Latitude, cluster.Longitude, string.Join(", ", cluster.Items.Cast<Pin>().Select(p => p.Name)))
                    : string.Format("Alone: {0}", ((Pin)result).Name));
            }

            // The map objects saved on a map of the directory, as the map viewer queries them: the loaders of the map
            // module hand its object provider and builder service to the workspace. The directory is the file
            // LANTEDOR_DIRECTORY names (stubs/data/directory.xml), else directory.xml here.
            var client = new DirectoryClient(InProcessDirectory.Default);
            // The result of the log-on is not checked.
            client.LogOn("admin", "admin");
            var host = new HostWorkspace { Proxy = client.Proxy };
            var workspace = MemberDispatchProxy.Create<Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace>(host);
            // The builder service is fetched from host.Services right after this, so it can be
            // found only if loading registers it there through the workspace.
            new SharedComponentsLoader(workspace).Load(new List<Type> { typeof(MapObjectProvider), typeof(MapObjectBuilderService) });
            var builder = host.Services.Get<IMapObjectBuilderService>();
            var sitePlan = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0070");
            // The arguments are given in the same order as GetViewArea's full world (90, -180,
            // -90, 180): north 45.51, west -73.58, south 45.49, east -73.56. That spans about
            // 0.02° around the sample points at 45.501, -73.570.
            var campus = new LatLngRectangle(45.51, -73.58, 45.49, -73.56);
            IAsyncResult query = builder.BeginQuery(new MapObjectBuilderContext(sitePlan, campus, null, null, null, false), null, sitePlan);
            // Blocks until the query completes; only then can EndQuery return its objects.
            query.AsyncWaitHandle.WaitOne();
            foreach (IMapObject item in builder.EndQuery(query))
            {
                // An object with no link looks up Guid.Empty, and ?. prints an empty name when no
                // entity is found.
                Console.WriteLine("On {0} around the campus: {1} of {2} at {3:F4}, {4:F4}", client.Proxy.EntityManager.GetEntity<IBOEntity>(sitePlan).Name, item.GetType().Name,
                    client.Proxy.EntityManager.GetEntity<IBOEntity>(item.Link.GetValueOrDefault())?.Name, item.Latitude, item.Longitude);
            }
            return 0;
        }
    }
}
