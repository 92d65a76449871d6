using System;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Workspace;

namespace Lantedor.Synergis.Windows.Data.Modules.Loaders
{
    /// <summary>
    /// Loads the task types of a module (pages marked with a TaskAttribute) into the workspace's task extensions, so
    /// that the user can create tasks of them.
    /// </summary>
    public sealed class TasksLoader : TypeLoader
    {
        public TasksLoader(IWorkspace workspace)
            : base(workspace)
        {
        }

        public override Type SupportedType
        {
            get { return typeof(PageLayoutBase); }
        }

        protected override bool Load(Type type)
        {
            if (Workspace == null || Workspace.TaskExtensions == null)
            {
                return false;
            }
            ITaskDescriptor descriptor = TaskProvider.GetTaskDescriptor(TaskProvider.GetTaskGuid(type));
            if (descriptor == null || descriptor.Type != type)
            {
                return false;
            }
            if (Workspace.TaskExtensions.GetChild(descriptor.Identifier) != null)
            {
                return true;
            }
            var extension = new UserTaskExtension(descriptor);
            extension.Initialize(Workspace);
            Workspace.TaskExtensions.Add(extension);
            return true;
        }

        /// <summary>
        /// A task type stays filed once added; it is hidden instead.
        /// </summary>
        protected override bool Unload(Type type)
        {
            var extension = Workspace?.TaskExtensions?.GetChild(TaskProvider.GetTaskGuid(type)) as TaskExtension;
            if (extension != null)
            {
                extension.IsVisible = false;
            }
            return false;
        }
    }
}
