/*
 * Holds the values that metadata fields must have, serialized as Item elements, and summarizes the
 * non-empty ones by field name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// The values that the metadata fields of the reads or hits must have.
    /// </summary>
    [XmlRoot]
    public class MetadataCriteria : Criteria
    {
        /// <summary>
        /// The list is get-only, so the XML serializer adds the Item elements to this list instead
        /// of replacing it.
        /// </summary>
        [XmlElement("Item")]
        public List<MetadataItem> Values { get; } = new List<MetadataItem>();

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            var summary = new CriteriaSummary();
            // Items whose Value is null or empty are left out, so an unfilled field does not
            // appear in the summary.
            foreach (MetadataItem item in Values.Where(v => !string.IsNullOrEmpty(v.Value)))
            {
                summary.Add(item.Key, item.Value);
            }
            return summary;
        }
    }
}
