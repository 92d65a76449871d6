/*
 * Tests KmlFileParser and KmlHelper on a small campus document, working in a temporary folder that
 * each test instance creates and deletes on Dispose. The parser reports what it reads only through
 * events. Recorder subscribes to those events, adds each shape to the layer that comes with it and
 * logs the event order, so the tests check both content and sequence. KMZ cases use WriteKmz to
 * zip the document with image entries, to check embedded images and the limit on KML size per
 * archive. The last tests cover turning stored layer configurations into KmlMapObjects and testing
 * them against a view rectangle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Lantedor.Mapping.Interface;
using Lantedor.Platform.Maps.Kml;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Xunit;

namespace Lantedor.Tests.PlatformMaps
{
    public class KmlImportTests : IDisposable
    {
        /// <summary>
        /// The document uses style lookup by id and through a StyleMap, a nested unnamed folder, a
        /// polygon with a hole, and a relative image path that a KMZ can resolve to one of its
        /// entries.
        /// </summary>
        const string Document = @"<?xml version='1.0' encoding='UTF-8'?>
<kml xmlns='http://www.opengis.net/kml/2.2'>
  <Document>
    <name>Campus</name>
    <Style id='pin'>
      <IconStyle><scale>1.5</scale><Icon><href>files/pin.png</href></Icon><hotSpot x='0.5' y='0' xunits='fraction' yunits='insetPixels'/></IconStyle>
    </Style>
    <StyleMap id='pinMap'>
      <Pair><key>normal</key><styleUrl>#pin</styleUrl></Pair>
      <Pair><key>highlight</key><Style><IconStyle><Icon><href>http://example.invalid/hot.png</href></Icon></IconStyle></Style></Pair>
    </StyleMap>
    <Style id='road'><LineStyle><color>ff0000ff</color><width>3</width></LineStyle><PolyStyle><color>7f00ff00</color></PolyStyle></Style>
    <Folder>
      <name>Buildings</name>
      <Placemark>
        <name>Gate</name>
        <description><![CDATA[<img src='files/pin.png'> main gate]]></description>
        <styleUrl>#pinMap</styleUrl>
        <Point><coordinates>-73.5,45.5,0</coordinates></Point>
      </Placemark>
      <Folder>
        <Placemark>
          <name>Road</name>
          <styleUrl>#road</styleUrl>
          <LineString><coordinates>-73.5,45.5 -73.4,45.6</coordinates></LineString>
        </Placemark>
      </Folder>
      <Placemark>
        <name>Lot</name>
        <styleUrl>#road</styleUrl>
        <Polygon>
          <outerBoundaryIs><LinearRing><coordinates>0,0 2,0 2,2 0,2 0,0</coordinates></LinearRing></outerBoundaryIs>
          <innerBoundaryIs><LinearRing><coordinates>0.5,0.5 1,0.5 1,1 0.5,0.5</coordinates></LinearRing></innerBoundaryIs>
        </Polygon>
      </Placemark>
    </Folder>
  </Document>
</kml>";

        /// <summary>
        /// Used as the image entry in the KMZ tests and compared back byte for byte.
        /// </summary>
        static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 1, 2, 3 };

        /// <summary>
        /// A unique name per test instance, since xUnit builds a new instance for each test, so
        /// parallel tests never share files.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "h09kml" + Guid.NewGuid().ToString("N"));

        public KmlImportTests()
        {
            System.IO.Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            System.IO.Directory.Delete(m_folder, true);
        }

        /// <summary>
        /// Entries are written in the order given, which the size-limit test relies on so that
        /// a.kml comes before b.kml.
        /// </summary>
        string WriteKmz(string name, params KeyValuePair<string, byte[]>[] entries)
        {
            string path = Path.Combine(m_folder, name);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var entry in entries)
                {
                    using (Stream stream = zip.CreateEntry(entry.Key).Open())
                    {
                        stream.Write(entry.Value, 0, entry.Value.Length);
                    }
                }
            }
            return path;
        }

        static KeyValuePair<string, byte[]> Entry(string name, byte[] data) => new KeyValuePair<string, byte[]>(name, data);

        /// <summary>
        /// The parser only hands out each shape together with its layer, so a layer's contents here
        /// exist only because these handlers add them.
        /// </summary>
        sealed class Recorder
        {
            public readonly List<MapLayer> Layers = new List<MapLayer>();
            public readonly List<string> Order = new List<string>();
            public bool Finished;

            public Recorder(KmlFileParser parser)
            {
                parser.LayerCreated += (s, e) => { Layers.Add(e.Layer); Order.Add("layer " + e.Layer.Name); };
                parser.SymbolCreated += (s, e) => { e.Layer.MapSymbols.Add(e.MapObject); Order.Add("symbol " + e.MapObject.Name); };
                parser.LineCreated += (s, e) => { e.Layer.MapLines.Add(e.MapObject); Order.Add("line " + e.MapObject.Name); };
                parser.PolygonCreated += (s, e) => { e.Layer.MapPolygons.Add(e.MapObject); Order.Add("polygon " + e.MapObject.Name); };
                // Finished records that AllLayersCreated fired; the failure tests expect it to
                // stay false.
                parser.AllLayersCreated += (s, e) => Finished = true;
            }
        }

        [Fact]
        public void Parse_Kml_AnnouncesTheFolderLayerThenItsShapesWithResolvedStyles()
        {
            string path = Path.Combine(m_folder, "campus.kml");
            File.WriteAllText(path, Document);
            var parser = new KmlFileParser();
            var recorder = new Recorder(parser);

            Assert.True(parser.Parse(path));

            Assert.True(recorder.Finished);
            // The folder's layer is announced before its shapes. Road, inside the nested unnamed
            // folder, still lands in the single Buildings layer.
            Assert.Equal(new[] { "layer Buildings", "symbol Gate", "line Road", "polygon Lot" }, recorder.Order);
            MapLayer layer = recorder.Layers.Single();

            MapSymbol gate = layer.MapSymbols.Single();
            Assert.Equal(45.5, gate.Latitude);
            Assert.Equal(-73.5, gate.Longitude);
            // In a plain KML file the relative icon path is kept and no image bytes are loaded.
            Assert.Equal("files/pin.png", gate.IconUri.Uri);
            Assert.Null(gate.IconUri.Image);
            // The style comes through the StyleMap pair keyed normal, which points at the pin
            // style. Fraction units read as Percentage and insetPixels as FromBottom.
            Assert.Equal(1.5, gate.IconUri.Scale);
            Assert.Equal(HotSpotUnits.Percentage, gate.IconUri.HotSpotXUnits);
            Assert.Equal(HotSpotUnits.FromBottom, gate.IconUri.HotSpotYUnits);
            Assert.Equal(0.5, gate.IconUri.HotSpotX);
            // The highlight icon comes from the inline Style in the highlight pair.
            Assert.Equal("http://example.invalid/hot.png", gate.HighlightIconUri.Uri);
            Assert.True(gate.HighlightIconUri.IsAbsoluteUri);

            MapLine road = layer.MapLines.Single();
            Assert.Equal(new[] { 45.5, 45.6 }, road.Points.Select(p => p.Latitude));
            Assert.Equal(3, road.Width);
            // KML colours are in aabbggrr order, so ff0000ff becomes ARGB 0xFFFF0000: alpha FF,
            // then red FF.
            Assert.Equal(unchecked((int)0xFFFF0000), road.Color);

            MapPolygon lot = layer.MapPolygons.Single();
            // The outer ring keeps all five points, including the repeated closing point, and the
            // inner ring keeps its four.
            Assert.Equal(5, lot.Points.Count);
            Assert.Equal(4, lot.InnerBoundaries.Single().Count);
            Assert.Equal(unchecked((int)0xFFFF0000), lot.OutlineColor);
            // 7f00ff00 stays 0x7F00FF00, because swapping the blue and red bytes changes nothing
            // when both are zero.
            Assert.Equal(0x7F00FF00, lot.FillColor);
        }

        [Fact]
        public void Parse_Kmz_EmbedsArchiveImagesInDescriptionsAndIcons()
        {
            string path = WriteKmz("campus.kmz", Entry("files/pin.png", Png), Entry("doc.kml", Encoding.UTF8.GetBytes(Document)));
            var parser = new KmlFileParser();
            var recorder = new Recorder(parser);

            Assert.True(parser.Parse(path));

            MapSymbol gate = recorder.Layers.Single().MapSymbols.Single();
            // In a KMZ the icon's relative path resolves to the archive entry's bytes. The img
            // source in the description becomes a base64 PNG data URI, with the text around it
            // kept.
            Assert.Equal(Png, gate.IconUri.Image);
            Assert.Equal("<img src='data:image/png;base64," + Convert.ToBase64String(Png) + "'> main gate", gate.Description);

            // Two images whose paths differ only in case still import the layers.
            path = WriteKmz("cased.kmz", Entry("files/pin.png", Png), Entry("files/PIN.png", Png), Entry("doc.kml", Encoding.UTF8.GetBytes(Document)));
            parser = new KmlFileParser();
            recorder = new Recorder(parser);
            Assert.True(parser.Parse(path));
            // Both image entries are present, and the icon still resolves to the matching bytes.
            Assert.Equal(Png, recorder.Layers.Single().MapSymbols.Single().IconUri.Image);
        }

        [Fact]
        public void Parse_Kmz_StopsWhenItsKmlEntriesPassTheSizeLimit()
        {
            byte[] kml = Encoding.UTF8.GetBytes(Document);
            string path = WriteKmz("big.kmz", Entry("a.kml", kml), Entry("b.kml", kml));
            // The limit is in megabytes and equals one and a half documents, so a.kml alone fits
            // but a.kml and b.kml together pass it.
            var parser = new KmlFileParser { MaximumKmlFileSize = kml.Length * 1.5 / (1024 * 1024) };
            var recorder = new Recorder(parser);

            Assert.Throws<KmzFileSizeExceedLimitException>(() => parser.Parse(path));

            // The first entry stays under the limit and is imported before the second one passes it.
            Assert.Single(recorder.Layers);
            // The exception ends parsing before AllLayersCreated is raised.
            Assert.False(recorder.Finished);

            // A limit of exactly two documents is enough, so reaching the limit is allowed and
            // only passing it fails.
            parser.MaximumKmlFileSize = kml.Length * 2.0 / (1024 * 1024);
            Assert.True(parser.Parse(path));
        }

        [Fact]
        public void Parse_InvalidFile_ReportsTheErrorAndReturnsFalse()
        {
            string path = Path.Combine(m_folder, "broken.kml");
            // Unclosed elements make the XML unreadable. Parse returns false rather than throwing,
            // and AllLayersCreated is not raised.
            File.WriteAllText(path, "<kml><Document>");
            var parser = new KmlFileParser();
            var recorder = new Recorder(parser);

            Assert.False(parser.Parse(path));
            Assert.False(recorder.Finished);
        }

        [Fact]
        public void Parse_PlacemarksDirectlyUnderTheDocument_GoIntoOneLayerNamedAfterTheDocument()
        {
            string path = Path.Combine(m_folder, "flat.kml");
            // With no namespace and no Folder, the layer takes the Document's name. Each Point in
            // the MultiGeometry becomes its own symbol named after the placemark.
            File.WriteAllText(path, "<kml><Document><name>Flat</name><Placemark><name>P</name><MultiGeometry><Point><coordinates>1,2</coordinates></Point><Point><coordinates>3,4</coordinates></Point></MultiGeometry></Placemark></Document></kml>");
            var parser = new KmlFileParser();
            var recorder = new Recorder(parser);

            Assert.True(parser.Parse(path));

            Assert.Equal(new[] { "layer Flat", "symbol P", "symbol P" }, recorder.Order);
        }

        [Fact]
        public void GetKmlLayerObjects_ListsPolygonsLinesThenSymbols_AndSkipsEmptyStoredShapes()
        {
            // The layer holds one symbol, a line with no points, a line with one point, and a
            // polygon with two points.
            var stored = new XmlMapLayerConfiguration
            {
                Id = Guid.NewGuid(),
                Name = "Stored",
                MapSymbols = { new XmlMapSymbol { Name = "S", Latitude = 1, Longitude = 2 } },
                MapLines = { new XmlMapLine { Name = "empty" }, new XmlMapLine { Name = "L", Points = { new XmlMapPoint { Latitude = 1, Longitude = 1 } } } },
                MapPolygons = { new XmlMapPolygon { Name = "P", Points = { new XmlMapPoint(), new XmlMapPoint { Latitude = 1 } } } }
            };

            IList<KmlMapObject> objects = KmlHelper.GetKmlLayerObjects(stored);

            Assert.Equal(new[] { 2, 1, 1 }, objects.Select(o => o.Points.Count));
            Assert.All(objects, o => Assert.Equal(stored.Id, o.LayerId));
            // The symbol's single point keeps its latitude 1 and longitude 2.
            Assert.Equal(new[] { 1.0, 2.0 }, new[] { objects[2].Points[0].Latitude, objects[2].Points[0].Longitude });
        }

        [Fact]
        public void IsPartOfArea_CountsShapesThatCrossTheViewWithoutAPointInIt()
        {
            var line = new MapLine();
            line.Add(new MapPoint(0, -10));
            line.Add(new MapPoint(0, 10));
            var crossing = new KmlMapObject(line, Guid.NewGuid(), "layer");
            // The view spans -1 to 1 on each axis. Both ends of the line lie outside it, yet the
            // segment passes through its centre.
            var view = new LatLngRectangle(1, -1, -1, 1);

            Assert.True(crossing.IsPartOfArea(view));
            // A view clear of both ends and of the segment does not contain the line.
            Assert.False(crossing.IsPartOfArea(new LatLngRectangle(30, 30, 20, 40)));

            // Its first segment crosses the view, but the diagonal of its bounds misses it.
            var bent = new MapLine();
            bent.Add(new MapPoint(0, -5));
            bent.Add(new MapPoint(0, 5));
            bent.Add(new MapPoint(10, 5));
            Assert.True(new KmlMapObject(bent, Guid.NewGuid(), "layer").IsPartOfArea(view));
            // A line with no points is not part of the view.
            Assert.False(new KmlMapObject(new MapLine(), Guid.Empty, "empty").IsPartOfArea(view));
        }
    }
}
