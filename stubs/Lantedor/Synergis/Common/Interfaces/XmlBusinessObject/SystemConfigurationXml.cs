// Stand-in for the LPR settings of the system configuration (not available here): the licence plate management settings,
// kept as XML in the system configuration (see LicensePlateManagementHelper).
using System.Xml.Serialization;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    [XmlRoot("LicensePlateManagement")]
    public class SystemConfigurationXml
    {
        public ReportSettings ReportSettings { get; set; } = new ReportSettings();

        public AcceptReasonsSettings AcceptReasonsSettings { get; set; } = new AcceptReasonsSettings();

        /// <summary>
        /// The reasons a patroller may give for rejecting a hit, by kind of hit.
        /// </summary>
        [XmlArrayItem("RejectReason")]
        public System.Collections.Generic.List<RejectReasonXml> RejectReasons { get; set; } = new System.Collections.Generic.List<RejectReasonXml>();
    }
}
