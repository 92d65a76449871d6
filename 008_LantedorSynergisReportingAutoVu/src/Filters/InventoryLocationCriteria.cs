using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// The locations (lots) of the parking facility that an inventory report shows the reads of.
    /// </summary>
    [XmlRoot]
    public sealed class InventoryLocationCriteria : Criteria
    {
        [XmlElement("Location")]
        public List<Guid> Locations { get; } = new List<Guid>();
    }
}
