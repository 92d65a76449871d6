// Stand-in for the directory's map configuration records (the framework assembly is not here): a stored map polygon with its holes.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapPolygon
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public double? OutlineWidth { get; set; }

        public int? OutlineColor { get; set; }

        public int? FillColor { get; set; }

        public List<XmlMapPoint> Points { get; set; } = new List<XmlMapPoint>();

        public List<List<XmlMapPoint>> InnerBoundaries { get; set; } = new List<List<XmlMapPoint>>();
    }
}
