// Stand-in for SharpKml (not served by a registry): the root element of a KML document.
namespace SharpKml.Dom
{
    public sealed class Kml : Element
    {
        public Feature Feature { get; private set; }

        internal override void AddChild(Element child)
        {
            base.AddChild(child);
            if (Feature == null)
            {
                Feature = child as Feature;
            }
        }
    }
}
