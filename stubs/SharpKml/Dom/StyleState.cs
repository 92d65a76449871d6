// Stand-in for SharpKml (not served by a registry): the state a style map pair applies to.
namespace SharpKml.Dom
{
    public enum StyleState
    {
        Normal,
        Highlight
    }
}
