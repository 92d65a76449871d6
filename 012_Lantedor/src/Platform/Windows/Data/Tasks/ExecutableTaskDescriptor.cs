namespace Lantedor.Platform.Windows.Data.Tasks
{
    using Epsilon.Common.Interfaces.Tasks;
    using System;
    
    /// <summary>
    /// Defines a task descriptor that can be executed from within the UI (i.e. not in the status bar)
    /// </summary>
    public class ExecutableTaskDescriptor : TaskDescriptor
    {
        /// <summary>
        /// Passes the task type straight to the base descriptor; it adds no state of its own.
        /// </summary>
        public ExecutableTaskDescriptor(Type taskType)
            : base(taskType)
        { 
        }
    }
}
