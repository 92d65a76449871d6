// Stand-in for the framework's XML business object base (the framework assembly is not here): an entity's
// XML configuration is its XmlSerializer form, written without declaration or namespaces.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects
{
    [Serializable]
    public abstract class XmlBusinessObjectBase
    {
        static readonly ConcurrentDictionary<Type, XmlSerializer> s_serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        readonly Type m_type;

        protected XmlBusinessObjectBase(Type type)
        {
            m_type = type;
        }

        public virtual string Serialize()
        {
            return Serialize(this, m_type, true);
        }

        /// <summary>
        /// The object's XML, written without declaration or namespaces; an error is thrown, or gives null.
        /// </summary>
        public static string Serialize(object value, Type type, bool throwOnError)
        {
            try
            {
                return Write(value, type);
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }

        static string Write(object value, Type type)
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            using (var text = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    GetSerializer(type).Serialize(writer, value, namespaces);
                }
                return text.ToString();
            }
        }

        /// <summary>
        /// Reads an object of the given type from its XML; null when the XML is not such an object.
        /// </summary>
        public static object Deserialize(string xml, Type type)
        {
            return Deserialize(xml, type, false);
        }

        public static object Deserialize(string xml, Type type, bool throwOnError)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return GetSerializer(type).Deserialize(reader);
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }

        static XmlSerializer GetSerializer(Type type)
        {
            return s_serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }
    }
}
