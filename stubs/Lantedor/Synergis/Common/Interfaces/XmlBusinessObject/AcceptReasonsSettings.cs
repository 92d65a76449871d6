// Stand-in for the LPR settings of the system configuration (not available here): the accept reasons, by group.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class AcceptReasonsSettings
    {
        [XmlElement("Group")]
        public List<AcceptReasonsGroupXml> AcceptReasonsGroups { get; set; } = new List<AcceptReasonsGroupXml>();
    }
}
