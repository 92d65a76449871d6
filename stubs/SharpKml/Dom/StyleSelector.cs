// Stand-in for SharpKml (not served by a registry): the base of styles and style maps.
namespace SharpKml.Dom
{
    public abstract class StyleSelector : Element
    {
    }
}
