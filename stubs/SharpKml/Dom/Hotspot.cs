// Stand-in for SharpKml (not served by a registry): the anchor point of an icon.
namespace SharpKml.Dom
{
    public sealed class Hotspot
    {
        public double? X { get; set; }

        public double? Y { get; set; }

        public Unit? XUnits { get; set; }

        public Unit? YUnits { get; set; }
    }
}
