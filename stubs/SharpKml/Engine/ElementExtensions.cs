// Stand-in for SharpKml (not served by a registry): walks an element and all the elements below it.
using System.Collections.Generic;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public static class ElementExtensions
    {
        /// <summary>
        /// The element itself, then its descendants depth first, in file order.
        /// </summary>
        public static IEnumerable<Element> Flatten(this Element element)
        {
            yield return element;
            foreach (Element child in element.Children)
            {
                foreach (Element descendant in child.Flatten())
                {
                    yield return descendant;
                }
            }
        }
    }
}
