// Stand-in for the map engine SDK (not available here): an ESRI map engine, configured with map servers and an ArcGIS licence.
namespace Lantedor.Mapping.Interface
{
    public interface IEsriEngine
    {
        void Configure(Lantedor.Mapping.EsriConfiguration configuration);

        void Initialize(EsriLicense license);
    }
}
