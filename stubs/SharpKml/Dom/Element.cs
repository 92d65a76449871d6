// Stand-in for SharpKml (not served by a registry): the base of the KML elements, with the parent and children found when parsing.
using System.Collections.Generic;
using System.Xml.Linq;

namespace SharpKml.Dom
{
    public abstract class Element
    {
        readonly List<Element> m_children = new List<Element>();

        public string Id { get; set; }

        public Element Parent { get; private set; }

        public IEnumerable<Element> Children => m_children;

        internal virtual void AddChild(Element child)
        {
            child.Parent = this;
            m_children.Add(child);
        }

        /// <summary>
        /// Reads a simple child element (text or attributes); false when the child is an element of its own.
        /// </summary>
        internal virtual bool ReadValue(string name, XElement value)
        {
            return false;
        }
    }
}
