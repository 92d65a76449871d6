/*
 * Reads a KML or KMZ file and reports what it finds through events rather than return values.
 * LayerCreated announces each layer, then SymbolCreated, LineCreated and PolygonCreated report its
 * points, lines and polygons, and AllLayersCreated ends the run. A KMZ archive is walked entry by
 * entry: image entries are stored in m_kmzImage, and KML or nested KMZ entries are parsed
 * recursively. A plain KML file is parsed into File and split into layers. File and m_kmzImage are
 * shared state read by the style and description helpers, and subscribers must be attached before
 * Parse is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.Platform.Maps.Layers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Windows.Controls;
using SharpKml.Base;
using SharpKml.Dom;
using SharpKml.Engine;

namespace Lantedor.Platform.Maps.Kml
{
    public sealed class KmlFileParser
    {
        private const string KmzExt = ".kmz";
        private const string KmlExt = ".kml";
        /// <summary>
        /// Marker searched for in descriptions; the character right after it is assumed to be the
        /// opening quote.
        /// </summary>
        private const string ImgSrc = "img src=";
        /// <summary>
        /// Format of the replacement tag: {0} is the three-letter extension and {1} the base64
        /// image bytes.
        /// </summary>
        private const string ImgSrcEmbedded = @"img src='data:image/{0};base64,{1}'";
        /// <summary>
        /// Length of an image extension without its dot, taken from the end of the image name.
        /// </summary>
        private const int ExtLength = 3;
        /// <summary>
        /// Compared against upper-cased extensions, so matching ignores case.
        /// </summary>
        private static readonly List<string> ImageExtensions = new List<string> { ".JPG", ".JPE", ".BMP", ".GIF", ".PNG" };

        /// <summary>
        /// Archive image bytes keyed by lower-cased entry path, looked up by lower-cased icon hrefs
        /// and description image names.
        /// </summary>
        private readonly Dictionary<string, byte[]> m_kmzImage = new Dictionary<string, byte[]>();

        /// <summary>
        /// Limit in megabytes on the summed size of the KML and KMZ entries in one archive; zero or
        /// less disables the check.
        /// </summary>
        public double MaximumKmlFileSize;
        /// <summary>
        /// Root of the most recently parsed KML document. Style resolution reads it, so each KML
        /// entry overwrites it for the placemarks that follow.
        /// </summary>
        private KmlFile File { get; set; }
        private string Filename { get; set; }
        public event EventHandler<MapLayerCreatedInfoEventArgs> LayerCreated;

        public event EventHandler<MapObjectCreatedInfoEventArgs<MapSymbol>> SymbolCreated;
        public event EventHandler<MapObjectCreatedInfoEventArgs<MapLine>> LineCreated;
        public event EventHandler<MapObjectCreatedInfoEventArgs<MapPolygon>> PolygonCreated;
        public event EventHandler<EventArgs> AllLayersCreated;
        
        /// <summary>
        /// Returns true when parsing finished and false after showing an error box. A size-limit
        /// exception is rethrown to the caller instead.
        /// </summary>
        public bool Parse(string filePath)
        {
            try
            {
                // Clear state from any earlier call so icons, styles and images of a previous file
                // are not reused.
                Filename = filePath;
                File = null;
                m_kmzImage.Clear();
                using(var fs = new FileStream(Filename, FileMode.Open, FileAccess.Read))
                {
                    Parse(Filename, fs);
                }
                // Raise an event that all the layer objects have been created
                if(AllLayersCreated != null)
                {
                    AllLayersCreated(this, new EventArgs());
                }

                return true;
            }

            catch(KmzFileSizeExceedLimitException)
            {
                // The caller decides how to report an over-sized archive, instead of this method
                // showing the generic format error.
                throw;
            }
            catch(Exception exc)
            {
                EmoMessageBox.Show(string.Format(TLanguage.GetString(ResId.InvalidFileFormat), filePath), exc.Message, TLanguage.GetString(ResId.ErrorCaption), EmoMessageBoxImage.Error);
                return false;
            }
        }

        private KmlFile ParseForLegacyFile(Stream memStream)
        {
            // Rewind so the whole document is read from the start. Disposing the reader also
            // closes the stream passed in.
            memStream.Position = 0;
            var schemaFile = string.Empty;

            using(var reader = new StreamReader(memStream))
            {
                schemaFile = reader.ReadToEnd();
            }

            var parser = new Parser();
            parser.ParseString(schemaFile, false); //To force SharpKml to use v2.2 (http://wiki.sharpkml.com/doku.php?id=parsing_new_kml_v2.2_elements)
            return KmlFile.Create(parser.Root, true);
        }

        /// <summary>
        /// Dispatches on the extension of filename, which for archive entries is the entry path, so
        /// a .kmz inside a .kmz is opened again as an archive. Any extension other than .kmz is
        /// treated as KML text.
        /// </summary>
        private void Parse(string filename, Stream stream)
        {
            var ext = Path.GetExtension(filename);
            if (ext != null)
            {
                if (ext.Equals(KmzExt, StringComparison.OrdinalIgnoreCase))
                {
                    // Running total for this archive only; a nested archive starts its own total
                    // in its own call.
                    double kmzItemSize = 0;

                    var kmzFile = KmzFile.Open(stream);
                    // Entries are handled in archive order, so an image can be embedded only in
                    // KML entries read after it.
                    foreach (var file in kmzFile.Files)
                    {
                        ext = Path.GetExtension(file);
                        if (ext != null && (ext.Equals(KmzExt, StringComparison.OrdinalIgnoreCase) || ext.Equals(KmlExt, StringComparison.OrdinalIgnoreCase)))
                        {
                            using(var memStream = new MemoryStream(kmzFile.ReadFile(file)))
                            {
                                // If a maximum kml file size has been defined, check with this archive item length
                                if (MaximumKmlFileSize > 0)
                                {
                                    // Add this archive item size
                                    kmzItemSize += memStream.Length;

                                    // If the max size is exceeded, throw an exception.
                                    if (kmzItemSize > MaximumKmlFileSize * 1024 * 1024)
                                    {
                                        // With a limit of 2, the threshold is 2 × 1024 × 1024 =
                                        // 2,097,152 bytes. Entries of 1,500,000 and 700,000 bytes
                                        // sum to 2,200,000, which stops the whole parse.
                                        throw new KmzFileSizeExceedLimitException($"Exceeded file size limit of {MaximumKmlFileSize} mb");
                                    }
                                }

                                // The entry is parsed from memory under its own path, so the
                                // extension check chooses KML or KMZ handling.
                                Parse(file, memStream);
                            }
                        }
                        else
                        {
                            // Every other entry is offered as an image; entries without an image
                            // extension are ignored there.
                            ParseImageArchive(kmzFile, file);
                        }
                    }
                }
                else // Legacy file
                {
                    // A null result skips layer creation silently. A root that is not a Kml
                    // element shows an error and returns. In both cases Parse(string) still raises
                    // AllLayersCreated.
                    File = ParseForLegacyFile(stream);
                    if (File != null)
                    {
                        var kml = File.Root as SharpKml.Dom.Kml;
                        if (kml == null)
                        {                            
                            EmoMessageBox.Show(string.Format(TLanguage.GetString(ResId.InvalidFileFormat), filename), TLanguage.GetString(ResId.InvalidOrCorruptedFile), TLanguage.GetString(ResId.ErrorCaption), EmoMessageBoxImage.Error);
                            return;
                        }

                        ParseLayers(kml);
                    }
                }
            }
        }


        /// <summary>
        /// Keys are lower-cased so icon hrefs and description tags match regardless of case.
        /// </summary>
        private void ParseImageArchive(KmzFile kmzFile, string path)
        {
            if (path == null || !ImageExtensions.Contains(Path.GetExtension(path).ToUpperInvariant())) 
            {
                return;
            }
            using (var memStream = new MemoryStream(kmzFile.ReadFile(path)))
            {
                m_kmzImage[path.ToLower()] = memStream.ToArray();
            }
        }

        /// <summary>
        /// Builds layers at three levels: one per top-level Folder of each Document, one for a
        /// Document whose last feature is not a Folder, and one for placemarks placed directly
        /// under the Kml root. The name starts as the file name and is replaced by each named
        /// Document, so the root-level layer carries the last Document name. Any exception stops
        /// layer creation and shows one error box.
        /// </summary>
        private void ParseLayers(SharpKml.Dom.Kml kml)
        {
            var layerName = Path.GetFileNameWithoutExtension(Filename);
            try
            {
                foreach (var document in kml.Flatten().OfType<Document>())
                {
                    Folder folder = null;
                    if (!string.IsNullOrEmpty(document.Name))
                    {
                        layerName = document.Name;
                    }
                    foreach (var feature in document.Features)
                    {
                        folder = feature as Folder;
                        if (folder != null)
                        {
                            // Flatten includes nested folders, so a subfolder's placemarks go into
                            // the layer of its top-level folder. The layer is made only if at
                            // least one placemark sits inside a Folder.
                            var placemarks = folder.Flatten().OfType<Placemark>();
                            if (placemarks.Cast<Placemark>().Any(p => p.Parent is Folder))
                            {
                                CreateMapLayer(string.IsNullOrEmpty(folder.Name) ? layerName : folder.Name, folder, placemarks);
                            }
                        }
                    }
                    // folder holds the cast of the last feature only. This branch therefore runs
                    // when the Document has no features or its last feature is not a Folder, and
                    // it takes every placemark in the whole file if any has a Document parent.
                    if (folder == null)
                    {
                        var placemarks = kml.Flatten().OfType<Placemark>();
                        if (placemarks.Cast<Placemark>().Any(p => (p.Parent as Document != null)))
                        {
                            CreateMapLayer(layerName, null, placemarks);
                        }
                    }
                }
                var kmlPlacemarks = kml.Flatten().OfType<Placemark>();

                // Placemarks whose parent is the Kml root itself add one more layer, again built
                // from every placemark in the file.
                if (kmlPlacemarks.Cast<Placemark>().Any(p => p.Parent == kml))
                {
                    CreateMapLayer(layerName, null, kmlPlacemarks);
                }
            }
            catch
            {
                EmoMessageBox.Show(TLanguage.GetString(ResId.InvalidKmlFile), TLanguage.GetString(ResId.InvalidOrCorruptedFile), TLanguage.GetString(ResId.ErrorCaption), EmoMessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// The layer is announced before its objects, so subscribers can register it before the
        /// object events refer to it. Only folder layers get an icon, resolved from the folder's
        /// normal style.
        /// </summary>
        private void CreateMapLayer(string layerName, Feature feature, IEnumerable<Placemark> placemarks)
        {
            var layer = new MapLayer { Id = Guid.NewGuid(), Name = layerName, IsActive = true };

            if (feature != null)
            {
                layer.IconUri = ResolveUri(feature, StyleState.Normal);
            }

            if (LayerCreated != null)
            {
                LayerCreated(this, new MapLayerCreatedInfoEventArgs(layer));
            }

            CreatePlacemarks(layer, placemarks);
        }

        /// <summary>
        /// Resolves the style against File, so the result depends on the document parsed last. The
        /// lower-cased href is the key into m_kmzImage: an archive image supplies its bytes,
        /// otherwise null bytes are passed along with the key. A style without an icon, or any
        /// exception, yields null.
        /// </summary>
        private MapIcon ResolveUri(Feature feature, StyleState state)
        {
            MapIcon iconAttributes = null;

            try
            {
                var style = StyleResolver.CreateResolvedStyle(feature, File, state);
                if (style?.Icon != null)
                {
                    iconAttributes = new MapIcon();
                    var key = style.Icon.Icon.Href.OriginalString.ToLower();
                    iconAttributes.SetImage(style.Icon.Icon.Href.IsAbsoluteUri, key, m_kmzImage.ContainsKey(key) ? m_kmzImage[key] : null);

                    // Insert icon hotspot into icon image
                    if(style.Icon.Hotspot != null)
                    {
                        // Get x axis hotspot coordinates
                        if (style.Icon.Hotspot.X.HasValue)
                        {
                            iconAttributes.HotSpotX = style.Icon.Hotspot.X.Value;
                        }
                        // Units are set whenever a hotspot exists and default to pixels when the
                        // file gives none.
                        iconAttributes.HotSpotXUnits = ConvertHotSpotUnits(style.Icon.Hotspot.XUnits);

                        // Get y axis hotspot coordinates
                        if (style.Icon.Hotspot.Y.HasValue)
                        {
                            iconAttributes.HotSpotY = style.Icon.Hotspot.Y.Value;
                        }
                        iconAttributes.HotSpotYUnits = ConvertHotSpotUnits(style.Icon.Hotspot.YUnits);
                    }

                    // Get the scale if defined
                    if (style.Icon.Scale.HasValue)
                    {
                        iconAttributes.Scale = style.Icon.Scale.Value;
                    }
                }
            }
            catch (Exception)
            {

            }

            return iconAttributes;
        }

        /// <summary>
        /// Returns the line width of the resolved style, or null when there is no line style or
        /// resolution throws.
        /// </summary>
        private double? ResolveWidth(Feature feature, StyleState state)
        {
            double? width = null;
            try
            {
                var style = StyleResolver.CreateResolvedStyle(feature, File, state);
                if (style?.Line != null)
                {
                    width = style.Line.Width;
                }
            }
            catch (Exception)
            {

            }
            return width;
        }

        /// <summary>
        /// With fillColor false the line color is returned, and with true the polygon fill color.
        /// The result is null when that part of the style or its color is absent, or when
        /// resolution throws. Argb packs the color into one int.
        /// </summary>
        private int? ResolveColor(Feature feature, StyleState state, bool fillColor = false)
        {
            int? color = null;

            try
            {
                var style = StyleResolver.CreateResolvedStyle(feature, File, state);
                if (style != null)
                {
                    if (!fillColor && style.Line != null && style.Line.Color != null)
                    {
                        color = style.Line.Color.Value.Argb;                    }
                    else if (fillColor && style.Polygon != null)
                    {
                        if (style.Polygon.Color != null)
                        {
                            color = style.Polygon.Color.Value.Argb;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }
            return color;
        }

        private void CreatePlacemarks(MapLayer mapLayer, IEnumerable<Placemark> placemarks)
        {
            foreach(var place in placemarks)
            {
                CreatePlacemark(mapLayer, place, place.Geometry);
            }
        }

        /// <summary>
        /// Each matching geometry type adds its own object. A MultipleGeometry recurses, so every
        /// child becomes a separate object with the same placemark name and description. A null
        /// geometry produces nothing.
        /// </summary>
        private void CreatePlacemark(MapLayer mapLayer, Placemark place, SharpKml.Dom.Geometry geometry)
        {

            var point = geometry as Point;
            if (point?.Coordinate != null)
            {
                CreateMarkerSymbol(mapLayer, place, point);
            }

            var lineString = geometry as LineString;
            if(lineString != null && lineString.Coordinates != null)
            {
                CreateLineSymbol(mapLayer, place, lineString.Coordinates);
            }

            // A LinearRing on its own is drawn as an open line, not a filled shape.
            var linearRing = geometry as LinearRing;
            if(linearRing != null && linearRing.Coordinates != null)
            {
                CreateLineSymbol(mapLayer, place, linearRing.Coordinates);                
            }

            var polygon = geometry as Polygon;
            if(polygon != null && polygon.OuterBoundary != null)
            {
                CreatePolygonSymbol(mapLayer, place, polygon);
            }

            var multiGeometry = geometry as MultipleGeometry;
            if (multiGeometry != null && multiGeometry.Geometry != null)
            {
                foreach (var multiGeo in multiGeometry.Geometry)
                {
                    CreatePlacemark(mapLayer, place, multiGeo);
                }
            }
        }

        private void CreateMarkerSymbol(MapLayer mapLayer, Placemark place, Point point)
        {
            // Normal and highlight icons are resolved separately, from the placemark's two style
            // states.
            var symbol = new MapSymbol(point.Coordinate.Latitude, point.Coordinate.Longitude)
            {
                Name = place.Name ?? string.Empty,
                Description = place.Description != null ? EmbedKmzImageInDescription(place.Description.Text): string.Empty,
                IconUri = ResolveUri(place, StyleState.Normal),
                HighlightIconUri = ResolveUri(place, StyleState.Highlight)
            };

            if(SymbolCreated != null)
            {
                SymbolCreated(this, new MapObjectCreatedInfoEventArgs<MapSymbol>(mapLayer, symbol));
            }
        }

        private void CreateLineSymbol(MapLayer mapLayer, Placemark place, IEnumerable<Vector> coordinates)
        {
            // Width and color come from the normal line style and stay null when unset.
            var mapLine = new MapLine
            {
                Name = place.Name ?? string.Empty,
                Description = place.Description != null ? EmbedKmzImageInDescription(place.Description.Text) : string.Empty,
                Width = ResolveWidth(place, StyleState.Normal),
                Color = ResolveColor(place, StyleState.Normal)
            };

            foreach (var coordinate in coordinates)
            {
                mapLine.Add(new MapPoint(coordinate.Latitude, coordinate.Longitude));
            }

            if (LineCreated != null)
            {
                LineCreated(this, new MapObjectCreatedInfoEventArgs<MapLine>(mapLayer, mapLine));
            }
        }

        private void CreatePolygonSymbol(MapLayer mapLayer, Placemark place, Polygon polygon)
        {
            // The outline uses the line style and the fill uses the polygon style, both in the
            // normal state.
            var mapPolygon = new MapPolygon
            {
                Name = place.Name ?? string.Empty,
                Description = place.Description != null ? EmbedKmzImageInDescription(place.Description.Text) : string.Empty,
                OutlineWidth = ResolveWidth(place, StyleState.Normal),
                OutlineColor = ResolveColor(place, StyleState.Normal),
                FillColor = ResolveColor(place, StyleState.Normal, true),
            };

            foreach (var coordinate in polygon.OuterBoundary.LinearRing.Coordinates)
            {
                mapPolygon.Add(new MapPoint(coordinate.Latitude, coordinate.Longitude));
            }

            // Each inner boundary is added as a hole after the outer ring is in place.
            foreach (var innerBoundary in polygon.InnerBoundary)
            {
                var points = innerBoundary.LinearRing.Coordinates.Select(coord => new MapPoint(coord.Latitude, coord.Longitude)).ToList();
                mapPolygon.AddInnerBoundary(points);
            }

            if (PolygonCreated != null)
            {
                PolygonCreated(this, new MapObjectCreatedInfoEventArgs<MapPolygon>(mapLayer, mapPolygon));
            }
        }

        /// <summary>
        /// Replaces each img src='name' tag whose name matches an archive image with an inline data
        /// URI, so the description shows the image without the archive. subText only walks forward
        /// through the text; replacements are made on text. Example: for &lt;img
        /// src='files/a.png'&gt;, skipping the marker and quote leaves files/a.png'&gt;, the next
        /// quote is at 11, the name is files/a.png and the extension png, and the tag becomes img
        /// src='data:image/png;base64,...'.
        /// </summary>
        private string EmbedKmzImageInDescription(string text)
        {
            string subText = text;
            while (subText.IndexOf(ImgSrc, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                subText = subText.Substring((subText.IndexOf(ImgSrc, StringComparison.OrdinalIgnoreCase) + ImgSrc.Length + 1));
                int quoteIndex = subText.IndexOf("'", StringComparison.OrdinalIgnoreCase);
                // A missing quote (-1) or a name shorter than three characters cannot hold an
                // extension. The loop still advances, because subText was already cut past this
                // marker.
                if (quoteIndex < ExtLength)
                {
                    continue;
                }
                string imageName = subText.Substring(0, quoteIndex);
                string localImageExt = imageName.Substring((imageName.Length - ExtLength), ExtLength).ToLower();
                if (m_kmzImage.ContainsKey(imageName.ToLower()))
                {
                    string embedLocalImage = string.Format(ImgSrcEmbedded, localImageExt, Convert.ToBase64String(m_kmzImage[imageName.ToLower()], Base64FormattingOptions.None));
                    // Only the tag in single quotes with the exact case of the name is replaced,
                    // although the lookup above ignores case.
                    text = text.Replace("img src='" + imageName + "'", embedLocalImage);
                }

            }
            return text;
        }

        /// <summary>
        /// Maps KML hotspot units: fraction becomes Percentage, insetPixels becomes FromBottom, and
        /// pixels, any other value or null become Pixel.
        /// </summary>
        private HotSpotUnits ConvertHotSpotUnits(Unit? kmlUnit)
        {
            var hotSpotType = HotSpotUnits.Pixel;

            if (kmlUnit != null)
            {
                switch (kmlUnit)
                {
                    case Unit.Fraction:
                        hotSpotType = HotSpotUnits.Percentage;
                        break;
                    case Unit.InsetPixel:
                        hotSpotType = HotSpotUnits.FromBottom;
                        break;
                    default:
                        hotSpotType = HotSpotUnits.Pixel;
                        break;
                }
            }
            return hotSpotType;
        }
    }
}
