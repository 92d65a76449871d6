// Stand-in for SharpKml (not served by a registry): a named feature (document, folder, placemark) with its style link and inline styles.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SharpKml.Dom
{
    /// <summary>
    /// Only name, description and styleUrl are read as values; other simple children such as
    /// visibility are dropped, which SharpKml keeps.
    /// </summary>
    public abstract class Feature : Element
    {
        readonly List<StyleSelector> m_styles = new List<StyleSelector>();

        public string Name { get; set; }

        public Description Description { get; set; }

        public Uri StyleUrl { get; set; }

        public IEnumerable<StyleSelector> Styles => m_styles;

        internal override void AddChild(Element child)
        {
            base.AddChild(child);
            var selector = child as StyleSelector;
            if (selector != null)
            {
                m_styles.Add(selector);
            }
        }

        internal override bool ReadValue(string name, XElement value)
        {
            switch (name)
            {
                case "name":
                    Name = value.Value;
                    return true;
                case "description":
                    Description = new Description { Text = value.Value };
                    return true;
                case "styleUrl":
                    StyleUrl = new Uri(value.Value.Trim(), UriKind.RelativeOrAbsolute);
                    return true;
            }
            return false;
        }
    }
}
