// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that tells the status of entities of a kind in the system status task; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.SystemStatus.Providers
{
    public interface ISystemStatusProvider
    {
    }
}
