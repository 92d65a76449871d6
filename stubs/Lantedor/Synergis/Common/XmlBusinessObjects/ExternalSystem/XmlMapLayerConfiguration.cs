// Stand-in for the directory's map configuration records (the framework assembly is not here): a stored map layer (an imported KML layer) and its shapes.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapLayerConfiguration
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public List<XmlMapPolygon> MapPolygons { get; set; } = new List<XmlMapPolygon>();

        public List<XmlMapLine> MapLines { get; set; } = new List<XmlMapLine>();

        public List<XmlMapSymbol> MapSymbols { get; set; } = new List<XmlMapSymbol>();
    }
}
