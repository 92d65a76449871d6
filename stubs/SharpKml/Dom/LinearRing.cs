// Stand-in for SharpKml (not served by a registry): a closed line geometry.
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public sealed class LinearRing : Geometry
    {
        public CoordinateCollection Coordinates { get; set; }

        internal override bool ReadValue(string name, XElement value)
        {
            if (name == "coordinates")
            {
                Coordinates = Parser.ReadCoordinates(value.Value);
                return true;
            }
            return false;
        }
    }
}
