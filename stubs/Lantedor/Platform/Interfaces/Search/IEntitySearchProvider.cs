// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that searches entities of the types its EntitySearchProvider attribute names; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Search
{
    public interface IEntitySearchProvider
    {
    }
}
