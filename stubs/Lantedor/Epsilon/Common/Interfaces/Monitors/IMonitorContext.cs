// Stand-in for the client shell's monitor contract (the host framework is not here): the bindable context of a monitor
// window, which its controls get as DataContext.
using Lantedor.Workspace.Pages;

namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    public interface IMonitorContext
    {
        /// <summary>
        /// The page the monitor shows.
        /// </summary>
        IPage ActivePage { get; }

        /// <summary>
        /// The monitor this context belongs to.
        /// </summary>
        IMonitor Monitor { get; }

        /// <summary>
        /// The workspace the monitor belongs to.
        /// </summary>
        Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; }
    }
}
