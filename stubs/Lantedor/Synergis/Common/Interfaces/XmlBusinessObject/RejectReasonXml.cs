// Stand-in for the LPR settings of the system configuration (not available here): a reason a patroller may give for
// rejecting a hit of a kind (Hotlist, Overtime, Permit).
using System.Xml.Serialization;
using Lantedor.LicensePlateManagement.Contracts.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class RejectReasonXml
    {
        [XmlAttribute]
        public HitType HitType { get; set; }

        [XmlAttribute]
        public string Reason { get; set; }
    }
}
