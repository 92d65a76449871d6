// Stand-in for the LPR settings of the system configuration (not available here): a reason a patroller may give for
// accepting a hit: the value a hit's metadata holds and the text shown for it.
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class AcceptReasonXml
    {
        [XmlAttribute]
        public string AttributeValue { get; set; }

        [XmlAttribute]
        public string Label { get; set; }
    }
}
