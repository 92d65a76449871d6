// Stand-in for SharpKml (not served by a registry): the coordinates of a line or ring, in file order.
using System.Collections.Generic;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public sealed class CoordinateCollection : List<Vector>
    {
    }
}
