/*
 * Exposes a map canvas to UI Automation through the Value pattern, so a test client can drive it
 * with text commands. The client calls SetValue with a command string. Zoom and pan commands act
 * at once on the owner's zoom level or map engine. GetAllMapObjects walks the layer manager's
 * views, converts each location to a screen point, and stores the serialized XML in Value for the
 * client to read back. Value keeps that result until a later GetAllMapObjects call replaces it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Xml;
using System.Xml.Serialization;
using Lantedor.Mapping.Layers;

namespace Lantedor.Platform.Maps.Controls
{
    /// <summary>
    /// Map automation
    /// </summary>
    public class GeographicMapCanvasAutomationPeer : FrameworkElementAutomationPeer, IValueProvider
    {
        /// <summary>
        /// The owner map canvas.
        /// </summary>
        private GeographicMapCanvas MyOwner
        {
            get
            {
                // The cast holds because the only constructor takes a GeographicMapCanvas and
                // passes it to the base class as Owner.
                return (GeographicMapCanvas)Owner;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeographicMapCanvasAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">
        /// The map canvas that owns this peer.
        /// </param>
        public GeographicMapCanvasAutomationPeer(GeographicMapCanvas owner)
            : base(owner)
        {
        }
        /// <summary>
        /// Gets the control pattern for the specified pattern interface.
        /// </summary>
        /// <param name="patternInterface">An enumeration value that specifies the pattern.
        /// </param><returns>
        /// An object if the pattern is supported; otherwise, null.
        /// </returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Value requests are answered by this peer itself, and every other pattern falls back
            // to the base class.
            if (patternInterface.Equals(PatternInterface.Value))
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Returns AutomationControlType.Custom.
        /// </summary>
        /// <returns>
        /// Returns AutomationControlType.Custom.
        /// </returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }


        /// <summary>
        /// The class name for this control..
        /// </summary>
        /// <returns>
        /// Returns GeographicMapCanvas.
        /// </returns>
        protected override string GetClassNameCore()
        {
            // Test tools can find the canvas by this class name.
            return "GeographicMapCanvas";
        }

        /// <summary>
        /// Simulates Changing the value. 
        /// SetZoomLevel:[zoom level] - zoom level in between 0.0 and 22.0 (22 varies)
        /// MoveViewArea:[delta x],[delta y] - deltas in pixels
        /// ZoomIn - calls the automation peer's map engine
        /// ZoomOut - calls the automation peer's map engine
        /// GetAllMapObjects - returns the map objects in an xml
        /// </summary>
        /// <param name="value">
        /// The text value
        /// </param>
        public void SetValue(string value)
        {
            // Commands are matched case-insensitively, by prefix or by whole text, in this order.
            // A string that matches none does nothing and leaves Value unchanged, and a null
            // string throws at this first StartsWith.
            if (value.StartsWith("SetZoomLevel:", StringComparison.InvariantCultureIgnoreCase))
            {
                // The prefix check guarantees a colon, so index 1 exists: for "SetZoomLevel:12.5"
                // it is "12.5". double.Parse uses the current culture and throws FormatException
                // on empty or malformed text.
                double dblZoomLevel = double.Parse(value.Split(':')[1]);
                // A level outside 0 to the engine's maximum is ignored without error. With a
                // maximum of 20, 12.5 is applied and 25 is dropped.
                if ((dblZoomLevel >= 0) && (dblZoomLevel <= MyOwner.MapEngine.GetMaxZoomLevel()))
                {
                    MyOwner.ZoomLevel = dblZoomLevel;
                }
            }
            else if (value.StartsWith("MoveViewArea:", StringComparison.InvariantCultureIgnoreCase))
            {
                // For "MoveViewArea:10,-5" the pieces are "10" and "-5". A missing comma makes
                // index 1 throw IndexOutOfRangeException, and non-integer text throws
                // FormatException.
                string[] strDeltaPanArray = value.Split(':')[1].Split(',');
                int deltaX = int.Parse(strDeltaPanArray[0]);
                int deltaY = int.Parse(strDeltaPanArray[1]);
                MyOwner.MapEngine.Pan(deltaX, deltaY);
            }
            else if (value.Equals("ZoomIn", StringComparison.InvariantCultureIgnoreCase))
            {
                MyOwner.MapEngine.ZoomIn();
            }
            else if (value.Equals("ZoomOut", StringComparison.InvariantCultureIgnoreCase))
            {
                MyOwner.MapEngine.ZoomOut();
            }
            else if (value.Equals("GetAllMapObjects", StringComparison.InvariantCultureIgnoreCase))
            {
                // Without a MapLayerManager the command returns early, so Value keeps its previous
                // contents rather than an empty list.
                var mapLayerManager = MyOwner.LayersManager as MapLayerManager;
                if (mapLayerManager == null)
                {
                    return;
                }
                var objects = new MapObjectsXml();
                foreach (var mapObject in mapLayerManager.Views)
                {
                    MapObjectXml objectXml = new MapObjectXml();
                    objectXml.Id = mapObject.Id;
                    objectXml.LayerId = mapObject.LayerId;
                    objectXml.Latitude = mapObject.Location.Latitude;
                    objectXml.Longitude = mapObject.Location.Longitude;
                    // Only the runtime class name without its namespace is recorded, so two view
                    // classes with the same short name look alike in the XML.
                    objectXml.Type = mapObject.GetType().Name;
                    var pixel = MyOwner.MapEngine.CoordinateToPixel(mapObject.Location);
                    // When no pixel is returned, X and Y keep their default 0, which a reader
                    // cannot tell apart from a real point at the screen origin.
                    if (pixel != null)
                    {
                        // PointToScreen turns the canvas-relative pixel into desktop coordinates
                        // that a test tool can click. WPF throws if the canvas is not connected to
                        // a presentation source.
                        var point = MyOwner.PointToScreen(pixel.Value);
                        objectXml.X = point.X;
                        objectXml.Y = point.Y;
                    }
                    objects.MapObjects.Add(objectXml);
                }
                // The XML reaches the client only through Value, because SetValue itself returns
                // nothing.
                this.Value = objects.ToString();
            }
        }

        /// <summary>
        /// The value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Is this a readonly control.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The objects xml.
        /// </summary>
        [XmlRoot("MapObjects")]
        public class MapObjectsXml
        {
            /// <summary>
            /// Gets or sets the map objects.
            /// </summary>
            [XmlElement("MapObject")]
            public List<MapObjectXml> MapObjects { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="MapObjectsXml"/> class.
            /// </summary>
            public MapObjectsXml()
            {
                // Starting with an empty list lets SetValue add items directly, and serializes an
                // empty MapObjects element when there are no views.
                this.MapObjects = new List<MapObjectXml>();
            }

            public override string ToString()
            {
                // The output is a MapObjects root with one MapObject element per item, and each
                // property is written as an attribute.
                XmlSerializer serializer = new XmlSerializer(typeof(MapObjectsXml));
                // Because the declaration is kept and the target is a StringWriter, the
                // declaration names that writer's UTF-16 encoding.
                XmlWriterSettings settings = new XmlWriterSettings
                    {
                        Encoding = new UnicodeEncoding(false, false), // no BOM in a .NET string
                        Indent = false,
                        OmitXmlDeclaration = false
                    };
                // Disposing the XmlWriter at the end of the inner block flushes it, so the
                // StringWriter is read only after that block closes.
                using (StringWriter textWriter = new StringWriter())
                {
                    using (var xmlWriter = XmlWriter.Create(textWriter, settings))
                    {
                        serializer.Serialize(xmlWriter, this);
                    }
                    return textWriter.ToString();
                }
            }
        }

        /// <summary>
        /// The object xml.
        /// </summary>
        public class MapObjectXml
        {
            /// <summary>
            /// The type.
            /// </summary>
            [XmlAttribute("Type")]
            public string Type { get; set; }

            /// <summary>
            /// The id.
            /// </summary>
            [XmlAttribute("Id")]
            public Guid Id { get; set; }

            /// <summary>
            /// The layer id.
            /// </summary>
            [XmlAttribute("LayerId")]
            public Guid LayerId { get; set; }

            /// <summary>
            /// The layer name.
            /// </summary>
            [XmlAttribute("LayerName")]
            public string LayerName { get; set; }

            /// <summary>
            /// The latitude.
            /// </summary>
            [XmlAttribute("Latitude")]
            public double Latitude { get; set; }

            /// <summary>
            /// The longitude.
            /// </summary>
            [XmlAttribute("Longitude")]
            public double Longitude { get; set; }

            /// <summary>
            /// The x coordinate.
            /// </summary>
            [XmlAttribute("X")]
            public double X { get; set; }

            /// <summary>
            /// The y coordinate.
            /// </summary>
            [XmlAttribute("Y")]
            public double Y { get; set; }
        }
    }
}
