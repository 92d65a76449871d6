using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Workspace;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the task extensions a module builds itself (those with a parameterless constructor) into the workspace's
    /// task extensions.
    /// </summary>
    public sealed class TaskExtensionBuildersLoader : InstanceLoader<TaskExtension>
    {
        public TaskExtensionBuildersLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        protected override bool Load(TaskExtension instance)
        {
            if (Workspace == null || Workspace.TaskExtensions == null)
            {
                return false;
            }
            instance.Initialize(Workspace);
            Workspace.TaskExtensions.Add(instance);
            return true;
        }

        /// <summary>
        /// A task extension stays filed once added: the task extensions of the workspace are not taken back.
        /// </summary>
        protected override bool Unload(TaskExtension instance)
        {
            instance.IsVisible = false;
            return false;
        }
    }
}
