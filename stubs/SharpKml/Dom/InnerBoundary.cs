// Stand-in for SharpKml (not served by a registry): an inner ring (hole) of a polygon.
using System.Linq;

namespace SharpKml.Dom
{
    public sealed class InnerBoundary : Element
    {
        public LinearRing LinearRing => Children.OfType<LinearRing>().FirstOrDefault();
    }
}
