using Lantedor.Workspace;
using Lantedor.Platform.Interfaces.Events;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the event service extenders of a module into the workspace's services.
    /// </summary>
    public sealed class EventServiceExtendersLoader : ServiceInstanceLoader<IEventServiceExtender>
    {
        public EventServiceExtendersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
