// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that adds event types of its own to the event service; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Events
{
    public interface IEventServiceExtender
    {
    }
}
