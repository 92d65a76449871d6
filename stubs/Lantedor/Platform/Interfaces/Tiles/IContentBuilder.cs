// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that builds the tile contents of the entities it knows; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Tiles
{
    public interface IContentBuilder
    {
    }
}
