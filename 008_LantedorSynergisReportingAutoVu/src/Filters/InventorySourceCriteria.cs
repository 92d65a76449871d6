using System;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// The parking facility (MLPI rule) an inventory report is about, and which of its reads: its latest inventory, an
    /// inventory, or the reads of no inventory.
    /// </summary>
    [XmlRoot]
    public sealed class InventorySourceCriteria : Criteria
    {
        [XmlAttribute]
        public Guid MlpiRule { get; set; }

        [XmlAttribute]
        public InventorySourceType SourceType { get; set; }

        /// <summary>
        /// The inventory, when a given one is asked for.
        /// </summary>
        [XmlAttribute]
        public short Inventory { get; set; } = -1;

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            string rule = proxy?.EntityManager.GetEntity<IBOEntity>(MlpiRule)?.Name ?? string.Empty;
            return new CriteriaSummary(SourceType == InventorySourceType.Specific ? rule + " #" + Inventory : rule + " (" + SourceType + ")");
        }
    }
}
