// Stand-in for SharpKml (not served by a registry): a style with its icon, line and polygon parts.
namespace SharpKml.Dom
{
    public sealed class Style : StyleSelector
    {
        public IconStyle Icon { get; set; }

        public LineStyle Line { get; set; }

        public PolygonStyle Polygon { get; set; }

        internal override void AddChild(Element child)
        {
            base.AddChild(child);
            if (child is IconStyle)
            {
                Icon = (IconStyle)child;
            }
            else if (child is LineStyle)
            {
                Line = (LineStyle)child;
            }
            else if (child is PolygonStyle)
            {
                Polygon = (PolygonStyle)child;
            }
        }
    }
}
