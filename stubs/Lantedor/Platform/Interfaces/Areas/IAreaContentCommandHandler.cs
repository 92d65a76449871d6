// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that handles the commands of an area content; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Areas
{
    public interface IAreaContentCommandHandler
    {
    }
}
