// Stand-in for the directory server (not rebuilt here): one entity of the in-process directory (see InProcessDirectory).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryEntity
    {
        public DirectoryEntity(string type, Guid guid, string name)
            : this(new XElement("entity", new XAttribute("type", type), new XAttribute("guid", guid), new XAttribute("name", name ?? string.Empty)))
        {
        }

        public DirectoryEntity(XElement element)
        {
            Element = element;
            Type = (string)element.Attribute("type");
            Guid = (Guid)element.Attribute("guid");
            Name = (string)element.Attribute("name") ?? string.Empty;
            LogicalId = (int?)element.Attribute("logicalId");
            State = (string)element.Attribute("state");
            Members = element.Elements("member").Select(m => (Guid)m.Attribute("guid")).ToList();
        }

        /// <summary>
        /// The entity's element in the data file, for the attributes that only some stand-ins read.
        /// </summary>
        public XElement Element { get; }

        public string Type { get; }

        public Guid Guid { get; }

        public string Name { get; set; }

        public int? LogicalId { get; set; }

        public string State { get; set; }

        public List<Guid> Members { get; }

        public string this[string attribute] => (string)Element.Attribute(attribute);

        /// <summary>
        /// Puts back the attributes and content the entity had when the copy of its element was taken.
        /// </summary>
        public void Restore(XElement copy)
        {
            Element.ReplaceAll(copy.Attributes().ToArray(), copy.Nodes().ToArray());
            Name = (string)Element.Attribute("name") ?? string.Empty;
            LogicalId = (int?)Element.Attribute("logicalId");
            State = (string)Element.Attribute("state");
            Members.Clear();
            Members.AddRange(Element.Elements("member").Select(m => (Guid)m.Attribute("guid")));
        }
    }
}
