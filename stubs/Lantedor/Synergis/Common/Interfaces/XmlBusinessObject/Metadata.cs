// Stand-in for the LPR settings of the system configuration (not available here): a metadata field that the reads or hits
// carry, shown as a report column and filtered on.
using System;
using System.Xml.Serialization;
using Lantedor.LicensePlateManagement.Common.Enumerations;
using Lantedor.Platform.Interfaces.LicensePlateManagement;

namespace Lantedor.Synergis.Common.Interfaces.XmlBusinessObject
{
    public class Metadata : IMetadata
    {
        [XmlAttribute]
        public string FieldName { get; set; }

        [XmlAttribute]
        public Guid CustomFieldGuid { get; set; }

        [XmlAttribute]
        public MetadataType Type { get; set; }
    }
}
