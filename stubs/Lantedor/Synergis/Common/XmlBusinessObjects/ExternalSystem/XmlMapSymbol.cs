// Stand-in for the directory's map configuration records (the framework assembly is not here): a stored map symbol (a placemark point).
namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapSymbol
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public XmlMapIcon Icon { get; set; }

        public XmlMapIcon HighlightIcon { get; set; }
    }
}
