// Stand-in for the workspace host's contract (the host framework is not here): the workspace settings that come from
// the program's configuration file.
using Lantedor.Synergis.Configuration.ApplicationSettings;

namespace Lantedor.Workspace
{
    public static class WorkspaceExtensions
    {
        extension(IWorkspace workspace)
        {
            /// <summary>
            /// Whether the workspace's monitor windows may be made smaller than the usual minimum size
            /// (Presentation.MonitorHasNoMinSize of the configuration).
            /// </summary>
            public bool MonitorHasNoMinSize => (ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase)?.Presentation?.MonitorHasNoMinSize ?? false;
        }
    }
}
