using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// Defines the criterias to filter an inventory comparison query
    /// </summary>
    [XmlRoot]
    public sealed class InventoryComparisonCriteria : Criteria
    {
        /// <summary>
        /// The actions filter by which to sort
        /// </summary>
        public List<MlpiAction> Actions { get; }

        /// <summary>
        /// Inventory state
        /// </summary>
        [XmlAttribute]
        public short Inventory { get; set; }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public InventoryComparisonCriteria()
        {
            Inventory = -1;
            Actions = new List<MlpiAction>();
        }

        /// <summary>
        ///  Constructor.
        /// </summary>
        public InventoryComparisonCriteria(short inventory)
            : this()
        {
            Inventory = inventory;
        }
    }
}
