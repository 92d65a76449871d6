/*
 * Keeps a list of criteria on custom fields, turns them into the ranges a query filters on and
 * into a summary, and stores them as XML text. WriteXml has CustomFieldCriteraSerialization write
 * Values into a binary stream and writes those bytes as base64 element content. ReadXml does the
 * reverse, so the two must stay in step with that serializer's format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Criteria on the values of custom fields, built by the <see cref="CustomFieldFilter"/>. Its XML holds the criteria in
    /// the binary form of <see cref="CustomFieldCriteraSerialization"/>.
    /// </summary>
    [XmlRoot]
    public class CustomFieldCriteria : Criteria, IXmlSerializable
    {
        /// <summary>
        /// Gets the criteria on the custom fields.
        /// </summary>
        public List<ICustomFieldCriterion> Values { get; } = new List<ICustomFieldCriterion>();

        /// <summary>
        /// Gets the ranges that the query filters on.
        /// </summary>
        public IEnumerable<ICustomFieldRange> FilterValues
        {
            // This is evaluated lazily on each enumeration. A criterion whose ToCustomFieldRange
            // returns null is left out, so the query sees only criteria that convert to a range.
            get { return Values.Select(criterion => criterion.ToCustomFieldRange()).Where(range => range != null); }
        }

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            var summary = new CriteriaSummary();
            foreach (ICustomFieldCriterion criterion in Values)
            {
                string line = criterion.GetSummary(proxy);
                if (!string.IsNullOrEmpty(line))
                {
                    summary.Add(null, line);
                }
            }
            // Criteria that return a null or empty line add nothing. When no line is left, the
            // result is the base class's empty summary.
            return summary.Count > 0 ? summary : base.GetSummary(proxy);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Clearing first makes a read replace the criteria rather than append to those already
            // held.
            Values.Clear();
            // Empty element content leaves Values empty instead of decoding zero bytes.
            string text = reader.ReadElementContentAsString();
            if (!string.IsNullOrEmpty(text))
            {
                using (var stream = new BinaryReader(new MemoryStream(Convert.FromBase64String(text))))
                {
                    IList<ICustomFieldCriterion> criteria = CustomFieldCriteraSerialization.Deserialize(stream);
                    // A null result from the serializer also leaves Values empty.
                    if (criteria != null)
                    {
                        Values.AddRange(criteria);
                    }
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            using (var memory = new MemoryStream())
            {
                using (var stream = new BinaryWriter(memory))
                {
                    CustomFieldCriteraSerialization.Serialize(stream, Values);
                }
                // The writer is disposed first so that it flushes every byte into the memory
                // stream. ToArray still works on a closed MemoryStream.
                writer.WriteString(Convert.ToBase64String(memory.ToArray()));
            }
        }
    }
}
