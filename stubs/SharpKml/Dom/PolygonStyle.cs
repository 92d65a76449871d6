// Stand-in for SharpKml (not served by a registry): the fill part of a style (PolyStyle in the file).
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public sealed class PolygonStyle : Element
    {
        public Color32? Color { get; set; }

        internal override bool ReadValue(string name, XElement value)
        {
            if (name == "color")
            {
                Color = Color32.Parse(value.Value);
                return true;
            }
            return false;
        }
    }
}
