// Stand-in for SharpKml (not served by a registry): a point geometry.
using System.Linq;
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public sealed class Point : Geometry
    {
        public Vector Coordinate { get; set; }

        internal override bool ReadValue(string name, XElement value)
        {
            if (name == "coordinates")
            {
                Coordinate = Parser.ReadCoordinates(value.Value).FirstOrDefault();
                return true;
            }
            return false;
        }
    }
}
