// Stand-in for SharpKml (not served by a registry): a KML document.
namespace SharpKml.Dom
{
    public sealed class Document : Container
    {
    }
}
