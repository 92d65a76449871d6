/*
 * Serves as the root of the task tree. Each instance gets its own Id, and each added task goes
 * under an existing child that matches its category, or straight under the root when no such child
 * is found.
 */
#region #using Directives

using System;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Workspace.Tasks;
using Guid = System.Guid;

#endregion

namespace Lantedor.Platform.Workspace.Tasks
{
    /// <summary>
    /// Primary entry point for all task-related system functionality.
    /// </summary>
    public class RootTaskExtension : ProxyTaskExtension
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RootTaskExtension"/> class.
        /// </summary>
        public RootTaskExtension()
        {
            Id = Guid.NewGuid(); // RootTask would be identical for everybody otherwise
        }

        /// <summary>
        /// Adds an extension as a child of this extension.
        /// </summary>
        /// <param name="task">Task to be added.</param>
        public override void Add(ITaskExtension task)
        {
            // A null task is rejected before its Category is read, which would otherwise fail with
            // a less specific error.
            if(task == null)
            {
                throw new ArgumentNullException();
            }

            // GetChild is given the task's Category. A non-null result means the task is nested
            // one level down under that child rather than sitting beside it.
            var category = GetChild(task.Category);

            if (category != null)
            {
                category.Add(task);
            }
            else
            {
                // No child matched the category, so the task is attached directly under the root
                // through the base behaviour.
                base.Add(task);
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents the current <see cref="RootTaskExtension"/>.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents the current <see cref="RootTaskExtension"/>.</returns>
        public override string ToString()
        {
            return "Root extension";
        }
    }
}
