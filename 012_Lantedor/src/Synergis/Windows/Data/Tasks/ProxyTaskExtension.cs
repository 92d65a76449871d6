using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Workspace.Tasks;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// Groups the task extensions of the workspace that the directory offers: its tasks are those filed below it.
    /// </summary>
    public class ProxyTaskExtension : TaskExtension
    {
        #region Fields

        private readonly List<ITaskExtension> m_tasks = new List<ITaskExtension>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the task extensions filed below this one.
        /// </summary>
        public IList<ITaskExtension> Tasks
        {
            get { return m_tasks; }
        }

        /// <summary>
        /// Gets whether one of the tasks below can be created now.
        /// </summary>
        public override bool CanExecute
        {
            get { return m_tasks.Any(task => task.CanExecute); }
        }

        /// <summary>
        /// Gets the task types of the task extensions below.
        /// </summary>
        public override List<Guid> TaskTypes
        {
            get { return m_tasks.OfType<TaskExtension>().SelectMany(task => task.TaskTypes).Distinct().ToList(); }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Files a task extension below this one.
        /// </summary>
        public override void Add(ITaskExtension task)
        {
            base.Add(task);
            m_tasks.Add(task);
        }

        /// <summary>
        /// Creates a task of the task type below whose name is <paramref name="name"/>.
        /// </summary>
        public override bool Execute(string name)
        {
            ITaskExtension task = m_tasks.FirstOrDefault(t => t.Name == name && t.CanExecute);
            return task != null && task.Execute(name);
        }

        #endregion
    }
}
