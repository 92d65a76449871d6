// Stand-in for SharpKml (not served by a registry): a style map: one style per state.
using System.Collections.Generic;
using System.Linq;

namespace SharpKml.Dom
{
    public sealed class StyleMapCollection : StyleSelector
    {
        public IEnumerable<Pair> Pairs => Children.OfType<Pair>();
    }
}
