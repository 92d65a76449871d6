// Stand-in for the framework (the framework assembly is not here): a monitor of the security client's workspace.
namespace Lantedor.Epsilon.Common.Interfaces.Monitors
{
    public interface IMonitor : Lantedor.Workspace.Monitors.IMonitor
    {
        new IMonitorContext Context { get; }

        /// <summary>
        /// The id of this monitor in the workspace.
        /// </summary>
        System.Guid Id { get; }

        /// <summary>
        /// The content of the tile shown over the page (popped up), or null.
        /// </summary>
        Lantedor.Synergis.Common.Interfaces.Tiles.ITileContent CurrentPopupContent { get; }
    }
}
