// Stand-in for the LPR settings of the system configuration (not available here): a group of accept reasons, held in
// the hits' metadata under one attribute.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class AcceptReasonsGroupXml
    {
        [XmlAttribute]
        public string AttributeKey { get; set; }

        [XmlElement("AcceptReason")]
        public List<AcceptReasonXml> AcceptReasons { get; set; } = new List<AcceptReasonXml>();
    }
}
