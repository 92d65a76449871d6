using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
    /// <summary>
    /// The accept reasons (as the hits' metadata hold them) of the hits to show.
    /// </summary>
    [XmlRoot]
    public sealed class AcceptReasonCriteria : Criteria
    {
        [XmlElement("AcceptReason")]
        public List<string> AcceptReasons { get; set; } = new List<string>();

        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            return new CriteriaSummary(string.Join(", ", AcceptReasons));
        }
    }
}
