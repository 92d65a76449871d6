// Stand-in for the map engine SDK (not available here): the ArcGIS licence handed to an ESRI engine.
namespace Lantedor.Mapping.Interface
{
    public class EsriLicense
    {
        public string ClientId { get; set; }

        public string LicenseCode { get; set; }

        public string LicenseParameters { get; set; }
    }
}
