// Stand-in for SharpKml (not served by a registry): the units of an icon hot spot.
namespace SharpKml.Dom
{
    public enum Unit
    {
        Fraction,
        Pixel,
        InsetPixel
    }
}
