// Stand-in for the directory's map configuration records (the framework assembly is not here): a stored map line.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapLine
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public double? Width { get; set; }

        public int? Color { get; set; }

        public List<XmlMapPoint> Points { get; set; } = new List<XmlMapPoint>();
    }
}
