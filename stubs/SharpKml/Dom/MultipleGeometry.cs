// Stand-in for SharpKml (not served by a registry): a geometry made of several geometries.
using System.Collections.Generic;
using System.Linq;

namespace SharpKml.Dom
{
    public sealed class MultipleGeometry : Geometry
    {
        public IEnumerable<Geometry> Geometry => Children.OfType<Geometry>();
    }
}
