// Stand-in for SharpKml (not served by a registry): a parsed KML document and the objects it names by id.
using System.Collections.Generic;
using System.Linq;
using SharpKml.Dom;

namespace SharpKml.Engine
{
    public sealed class KmlFile
    {
        readonly Dictionary<string, Element> m_objects = new Dictionary<string, Element>();

        KmlFile(Element root, bool duplicates)
        {
            Root = root;
            foreach (Element element in root.Flatten().Where(e => !string.IsNullOrEmpty(e.Id)))
            {
                if (!duplicates && m_objects.ContainsKey(element.Id))
                {
                    throw new System.InvalidOperationException("Duplicate id " + element.Id + ".");
                }
                m_objects[element.Id] = element;
            }
        }

        public Element Root { get; }

        public static KmlFile Create(Element root, bool duplicates)
        {
            return new KmlFile(root, duplicates);
        }

        public Element FindObject(string id)
        {
            Element element;
            return id != null && m_objects.TryGetValue(id, out element) ? element : null;
        }
    }
}
