// Stand-in for the directory client's helpers (not available here): reads the licence plate management settings of the
// system configuration: its configuration element of type LicensePlateManagement, an XML SystemConfigurationXml
// (<LicensePlateManagement><ReportSettings RequireReason="false"><MetadataValues><Metadata FieldName="Speed" Type="Lpr"/>...).
// Without that element the settings are the empty ones.
using System.IO;
using System.Xml.Serialization;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.XmlBusinessObject;

namespace Lantedor.Directory.Proxy.Helpers
{
    public static class LicensePlateManagementHelper
    {
        static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(SystemConfigurationXml));

        public static SystemConfigurationXml GetLicensePlateManagementSettings(this IBOSystemConfiguration systemConfiguration)
        {
            string data = systemConfiguration?.GetSystemConfigElement(SystemConfigurationType.LicensePlateManagement, Guids.SystemConfiguration);
            if (string.IsNullOrWhiteSpace(data))
            {
                return new SystemConfigurationXml();
            }
            using (var reader = new StringReader(data))
            {
                return (SystemConfigurationXml)s_serializer.Deserialize(reader);
            }
        }
    }
}
