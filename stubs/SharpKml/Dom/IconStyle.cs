// Stand-in for SharpKml (not served by a registry): the icon part of a style.
using System;
using System.Xml.Linq;
using SharpKml.Base;

namespace SharpKml.Dom
{
    /// <summary>
    /// Only scale, hotSpot and the Icon link's href are read; color and heading, which SharpKml's
    /// IconStyle carries, are skipped.
    /// </summary>
    public sealed class IconStyle : Element
    {
        public IconLink Icon { get; private set; }

        public Hotspot Hotspot { get; set; }

        public double? Scale { get; set; }

        internal override void AddChild(Element child)
        {
            base.AddChild(child);
            Icon = child as IconLink ?? Icon;
        }

        internal override bool ReadValue(string name, XElement value)
        {
            switch (name)
            {
                case "scale":
                    Scale = Parser.ReadDouble(value.Value);
                    return true;
                case "hotSpot":
                    Hotspot = new Hotspot
                    {
                        X = Parser.ReadDouble((string)value.Attribute("x")),
                        Y = Parser.ReadDouble((string)value.Attribute("y")),
                        XUnits = ReadUnit((string)value.Attribute("xunits")),
                        YUnits = ReadUnit((string)value.Attribute("yunits"))
                    };
                    return true;
            }
            return false;
        }

        static Unit? ReadUnit(string text)
        {
            switch (text)
            {
                case "fraction":
                    return Unit.Fraction;
                case "pixels":
                    return Unit.Pixel;
                case "insetPixels":
                    return Unit.InsetPixel;
            }
            return null;
        }

        /// <summary>
        /// The icon image link.
        /// </summary>
        public sealed class IconLink : Element
        {
            public Uri Href { get; set; }

            internal override bool ReadValue(string name, XElement value)
            {
                if (name == "href")
                {
                    Href = new Uri(value.Value.Trim(), UriKind.RelativeOrAbsolute);
                    return true;
                }
                return false;
            }
        }
    }
}
