/*
 * Kinds of ESRI map configuration, told apart from the server address: an XML configuration file, an
 * ArcGIS portal, an ArcGIS server's REST root, or a single map service.
 */
namespace Lantedor.Platform.Maps.Configuration
{
    public enum MapConfigurationType
    {
        SingleMap,

        ArcGisConfiguration,

        ArcGisPortal,

        XmlFile
    }
}
