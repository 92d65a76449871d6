// Stand-in for the framework's serialization helpers (the framework assembly is not here): XmlSerializer text
// without namespaces or indentation.
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Serialization
{
    public static class SerializationHelper
    {
        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static string SerializeToCompactXml(object value, Type type, bool omitXmlDeclaration)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = omitXmlDeclaration, Indent = false }))
                {
                    new XmlSerializer(type).Serialize(writer, value, namespaces);
                }
                return text.ToString();
            }
        }
    }
}
