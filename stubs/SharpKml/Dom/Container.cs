// Stand-in for SharpKml (not served by a registry): a feature holding other features.
using System.Collections.Generic;
using System.Linq;

namespace SharpKml.Dom
{
    public abstract class Container : Feature
    {
        public IEnumerable<Feature> Features => Children.OfType<Feature>();
    }
}
