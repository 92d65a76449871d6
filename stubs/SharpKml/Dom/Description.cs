// Stand-in for SharpKml (not served by a registry): the description text of a feature.
namespace SharpKml.Dom
{
    public sealed class Description
    {
        public string Text { get; set; }
    }
}
