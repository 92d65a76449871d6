// Stand-in for SharpKml (not served by a registry): a KML folder.
namespace SharpKml.Dom
{
    public sealed class Folder : Container
    {
    }
}
