// Stand-in for the directory client's enumeration (the framework assembly is not here): how a tile plugin shows in a tile.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public enum TilePluginDisplayMode
    {
        Map,
        ExternalApplication,
        EmbeddedApplication
    }
}
