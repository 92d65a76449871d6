// Stand-in for SharpKml (not served by a registry): reads KML text into the Dom elements; elements it does not know
// are skipped with their content.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SharpKml.Dom;

namespace SharpKml.Base
{
    /// <summary>
    /// Only the eighteen element names in s_factories are built into objects, far fewer than the
    /// KML elements SharpKml knows, such as overlays, network links, views and extended data; those
    /// other elements are not represented in the result.
    /// </summary>
    public sealed class Parser
    {
        static readonly Dictionary<string, Func<Element>> s_factories = new Dictionary<string, Func<Element>>
        {
            { "kml", () => new Kml() },
            { "Document", () => new Document() },
            { "Folder", () => new Folder() },
            { "Placemark", () => new Placemark() },
            { "Point", () => new Point() },
            { "LineString", () => new LineString() },
            { "LinearRing", () => new LinearRing() },
            { "Polygon", () => new Polygon() },
            { "MultiGeometry", () => new MultipleGeometry() },
            { "outerBoundaryIs", () => new OuterBoundary() },
            { "innerBoundaryIs", () => new InnerBoundary() },
            { "Style", () => new Style() },
            { "StyleMap", () => new StyleMapCollection() },
            { "Pair", () => new Pair() },
            { "IconStyle", () => new IconStyle() },
            { "Icon", () => new IconStyle.IconLink() },
            { "LineStyle", () => new LineStyle() },
            { "PolyStyle", () => new PolygonStyle() },
        };

        public Element Root { get; private set; }

        /// <summary>
        /// Parses the text; the second argument (namespace checking) is accepted and elements are matched by their
        /// local name, so KML 2.1 and 2.2 files read alike.
        /// </summary>
        public void ParseString(string xml, bool namespaces)
        {
            XElement root = XDocument.Parse(xml).Root;
            Root = Build(root);
            if (Root == null)
            {
                throw new InvalidOperationException("Unknown root element " + root.Name.LocalName + ".");
            }
        }

        static Element Build(XElement xml)
        {
            Func<Element> factory;
            if (!s_factories.TryGetValue(xml.Name.LocalName, out factory))
            {
                return null;
            }
            Element element = factory();
            element.Id = (string)xml.Attribute("id");
            foreach (XElement child in xml.Elements())
            {
                if (!element.ReadValue(child.Name.LocalName, child))
                {
                    Element childElement = Build(child);
                    if (childElement != null)
                    {
                        element.AddChild(childElement);
                    }
                }
            }
            return element;
        }

        internal static double? ReadDouble(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (double?)null;
        }

        internal static CoordinateCollection ReadCoordinates(string text)
        {
            var coordinates = new CoordinateCollection();
            foreach (string tuple in text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                double?[] parts = tuple.Split(',').Select(ReadDouble).ToArray();
                if (parts.Length >= 2 && parts[0].HasValue && parts[1].HasValue)
                {
                    coordinates.Add(new Vector(parts[1].Value, parts[0].Value, parts.Length > 2 ? parts[2] : null));
                }
            }
            return coordinates;
        }
    }
}
