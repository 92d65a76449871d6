// Stand-in for the directory's map configuration records (the framework assembly is not here): the ArcGIS licence stored with an ESRI map provider.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlArcGisLicense
    {
        public string ClientId { get; set; }

        public string LicenseCode { get; set; }

        public string LicenseParameters { get; set; }
    }
}
