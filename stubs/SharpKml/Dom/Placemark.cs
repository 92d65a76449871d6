// Stand-in for SharpKml (not served by a registry): a feature with a geometry.
using System.Linq;

namespace SharpKml.Dom
{
    public sealed class Placemark : Feature
    {
        public Geometry Geometry => Children.OfType<Geometry>().FirstOrDefault();
    }
}
