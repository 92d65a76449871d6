// Stand-in for SharpKml (not served by a registry): the outer ring of a polygon.
using System.Linq;

namespace SharpKml.Dom
{
    public sealed class OuterBoundary : Element
    {
        public LinearRing LinearRing => Children.OfType<LinearRing>().FirstOrDefault();
    }
}
