using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Devices;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the device status providers of a module into the workspace's services.
    /// </summary>
    public sealed class DeviceStatusLoader : ServiceInstanceLoader<IDeviceStatusProvider>
    {
        public DeviceStatusLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
