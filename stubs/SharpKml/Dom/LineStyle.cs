// Stand-in for SharpKml (not served by a registry): the line part of a style.
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    public sealed class LineStyle : Element
    {
        public Color32? Color { get; set; }

        public double? Width { get; set; }

        internal override bool ReadValue(string name, XElement value)
        {
            switch (name)
            {
                case "color":
                    Color = Color32.Parse(value.Value);
                    return true;
                case "width":
                    Width = Parser.ReadDouble(value.Value);
                    return true;
            }
            return false;
        }
    }
}
