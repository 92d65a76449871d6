// Stand-in for SharpKml (not served by a registry): one state of a style map: a link to a style or an inline style.
using System;
using System.Xml.Linq;

namespace SharpKml.Dom
{
    public sealed class Pair : Element
    {
        public StyleState State { get; set; }

        public Uri StyleUrl { get; set; }

        public StyleSelector Selector { get; private set; }

        internal override void AddChild(Element child)
        {
            base.AddChild(child);
            Selector = child as StyleSelector ?? Selector;
        }

        internal override bool ReadValue(string name, XElement value)
        {
            switch (name)
            {
                case "key":
                    State = value.Value.Trim() == "highlight" ? StyleState.Highlight : StyleState.Normal;
                    return true;
                case "styleUrl":
                    StyleUrl = new Uri(value.Value.Trim(), UriKind.RelativeOrAbsolute);
                    return true;
            }
            return false;
        }
    }
}
