/*
 * Builds indented XML text in a caller-owned StringBuilder, one element per line ending in CRLF,
 * tagging each element with ElementType (0 for a folder that holds children, 1 for a leaf value)
 * and a ValueType code. AddFolder writes a start tag and then pushes the indent one level deeper.
 * EndFolder pulls the indent back and then writes the end tag, so calls must nest in matching
 * order with the same name. Names and values are written exactly as given, so callers must pass
 * text that is already valid XML.
 */
using System;
using System.Text;

namespace Lantedor.Archiver.Common
{
    public class OmniPersistenceXmlWriter
    {
        // This XmlWriter does not conform to the standard XmlWriter because
        // there is no namespaces

        public class Indent
        {
            // Fields
            private readonly uint m_Level; // to hold level
            private readonly string m_String; // to hold string
            private readonly uint m_Spaces; // to hold spaces

            // Properties
            public uint Level { get { return m_Level; } }
            public uint Spaces { get { return m_Spaces; } }

            // Constructors
            public Indent(uint level, uint spaces)
            {
                m_Level = level;
                m_Spaces = spaces;
                // The prefix is level times spaces blanks, built once; level 2 with 4 spaces gives
                // 8 blanks. The product is cast to int, so it must stay within int range.
                m_String = new string(' ', (int)(level * spaces));
            }

            public Indent Increase()
            {
                // Indent never changes after construction; every level change hands back a new
                // instance.
                return new Indent(m_Level+ 1, m_Spaces);
            }

            public Indent Decrease()
            {
                // At level 0 the same instance is returned, so an unmatched EndFolder writes at
                // column zero instead of failing.
                if (m_Level > 0) return new Indent(m_Level - 1, m_Spaces);
                return this;
            }

            public override string ToString()
            {
                return m_String;
            }
        }

        // Fields
        private readonly StringBuilder m_Builder;
        /// <summary>
        /// Current depth, replaced on every AddFolder and EndFolder and starting from the Indent
        /// given to the constructor.
        /// </summary>
        private Indent m_Indent = null;

        // Properties
        public static Indent DefaultIndent { get { return new Indent(0, 4); } }
        public Indent CurrentIndent { get { return m_Indent; } }

        // Constructors
        public OmniPersistenceXmlWriter(StringBuilder sb) : this(sb, DefaultIndent) { }
        public OmniPersistenceXmlWriter(StringBuilder sb, uint indentLevel, uint indentSpaces) : this(sb, new Indent(indentLevel, indentSpaces)) { }
        public OmniPersistenceXmlWriter(StringBuilder sb, Indent indent)
        {
            m_Builder = sb;
            m_Indent = indent;
        }

        // Methods
        public void AddValue(string name, string value, int type)
        {
            m_Builder.AppendFormat("{2}<{0} ElementType=\"1\" ValueType=\"{3}\">{1}</{0}>\r\n", name, value, m_Indent, type);
        }

        public void AddValue(string name, int value)
        {
            // Integers and booleans are written with ValueType 0, plain strings with 1 and binary
            // text with 2.
            m_Builder.AppendFormat("{2}<{0} ElementType=\"1\" ValueType=\"0\">{1}</{0}>\r\n", name, value, m_Indent);
        }

        public void AddValue(string name, string value)
        {
            m_Builder.AppendFormat("{2}<{0} ElementType=\"1\" ValueType=\"1\">{1}</{0}>\r\n", name, value, m_Indent);
        }

        public void AddFolder(string name, int type)
        {
            this.m_Builder.AppendFormat("{2}<{0} ElementType=\"0\" ValueType=\"{1}\">\r\n", name, type, m_Indent);
            // The indent grows only after the start tag is written, so the children sit one level
            // deeper than their folder.
            m_Indent = m_Indent.Increase();
        }

        public void AddFolder(int value)
        {
            // A numeric folder name gets a leading underscore, so 5 becomes _5 with ValueType 0;
            // EndFolder(int) builds the same name to close it.
            AddFolder("_" + value, 0);
        }

        public void AddFolder(string value)
        {
            AddFolder(value, 1);
        }

        public void AddFolder(Guid guid)
        {
            // A Guid folder is named with an underscore plus the hyphenated upper-case form
            // (format D) and ValueType 3; EndFolder(Guid) produces the matching end tag.
            AddFolder("_" + guid.ToString("D").ToUpperInvariant(), 3);
        }

        public void AddValue(string name, bool value)
        {
            // Booleans are stored as 1 or 0.
            m_Builder.AppendFormat("{2}<{0} ElementType=\"1\" ValueType=\"0\">{1}</{0}>\r\n", name, (value ? 1 : 0), m_Indent);
        }

        public void AddValue(string name, Guid value)
        {
            // Guid values use the braced upper-case form (format B), unlike folder names, and go
            // through the string overload, so they get ValueType 1.
            AddValue(name, value.ToString("B").ToUpperInvariant());
        }

        public void AddValueBin(string name, string value)
        {
            m_Builder.AppendFormat("{2}<{0} ElementType=\"1\" ValueType=\"2\">{1}</{0}>\r\n", name, value, m_Indent);
        }

        public void EndFolder(Guid guid)
        {
            EndFolder("_" + guid.ToString("D").ToUpperInvariant());
        }

        public void EndFolder(int value)
        {
            EndFolder("_" + value);
        }

        public void EndFolder(string name)
        {
            // The indent is reduced before the end tag is written so the close lines up with its
            // start tag.
            m_Indent = m_Indent.Decrease();
            m_Builder.AppendFormat("{1}</{0}>\r\n", name, m_Indent);
        }
    }
}
