// Stand-in for the LPR settings of the system configuration (not available here): what the LPR reports show and ask.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class ReportSettings
    {
        [XmlArrayItem("Metadata")]
        public List<Metadata> MetadataValues { get; set; }

        /// <summary>
        /// Whether running an LPR report asks the user for a reason.
        /// </summary>
        [XmlAttribute]
        public bool RequireReason { get; set; }
    }
}
