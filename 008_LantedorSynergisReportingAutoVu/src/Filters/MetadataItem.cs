using System;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// A value a metadata field (of the LPR settings) must have: the field's name, the value, and the custom field that
    /// holds the field, if any.
    /// </summary>
    public class MetadataItem : IEquatable<MetadataItem>
    {
        public MetadataItem()
        {
        }

        public MetadataItem(string key, string value, Guid customFieldGuid)
        {
            Key = key;
            Value = value;
            CustomFieldGuid = customFieldGuid;
        }

        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public Guid CustomFieldGuid { get; set; }

        public bool Equals(MetadataItem other)
        {
            return other != null && other.Key == Key && other.Value == Value && other.CustomFieldGuid == CustomFieldGuid;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MetadataItem);
        }

        public override int GetHashCode()
        {
            return (Key ?? string.Empty).GetHashCode() ^ (Value ?? string.Empty).GetHashCode() ^ CustomFieldGuid.GetHashCode();
        }
    }
}
