// Stand-in for the platform's plug-in contract (the framework assembly is not here): a plug-in that tells the status of devices of a kind; modules
// hold such plug-ins and their loader adds them to the workspace's services.
namespace Lantedor.Platform.Interfaces.Devices
{
    public interface IDeviceStatusProvider
    {
    }
}
