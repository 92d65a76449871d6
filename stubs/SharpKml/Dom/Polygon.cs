// Stand-in for SharpKml (not served by a registry): a polygon geometry with its outer ring and holes.
using System.Collections.Generic;
using System.Linq;

namespace SharpKml.Dom
{
    public sealed class Polygon : Geometry
    {
        public OuterBoundary OuterBoundary => Children.OfType<OuterBoundary>().FirstOrDefault();

        public IEnumerable<InnerBoundary> InnerBoundary => Children.OfType<InnerBoundary>();
    }
}
