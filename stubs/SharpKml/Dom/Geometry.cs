// Stand-in for SharpKml (not served by a registry): the base of the KML geometries.
namespace SharpKml.Dom
{
    public abstract class Geometry : Element
    {
    }
}
