// Stand-in for the audit trail framework (not available here): one audit record of an entity's property: old and new values as text and an
// extra value that formatters fill with their own serialized payload.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Platform.Audit
{
    public class AuditData
    {
        public AuditData()
        {
        }

        public AuditData(Guid entityId, Guid propertyId)
        {
            EntityId = entityId;
            PropertyId = propertyId;
        }

        public AuditData(Guid entityId, Guid propertyId, string oldValue, string newValue)
            : this(entityId, propertyId)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Guid EntityId { get; set; }

        public Guid PropertyId { get; set; }

        public string OldValue { get; set; }

        public string NewValue { get; set; }

        public string ValueEx { get; set; }

        /// <summary>
        /// The value as XML text, for ValueEx.
        /// </summary>
        public static string Serialize(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
