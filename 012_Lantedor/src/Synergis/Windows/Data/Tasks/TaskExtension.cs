using System;
using System.Collections.Generic;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Workspace;
using Lantedor.Workspace.Tasks;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// Base of the kinds of task a user can create from the home page; the workspace initializes it with itself.
    /// </summary>
    public abstract class TaskExtension : ITaskExtension, IWorkspaceExtension
    {
        #region Fields

        private readonly List<ITaskExtension> m_children = new List<ITaskExtension>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the identifier of the task type.
        /// </summary>
        public Guid Id { get; protected set; }

        /// <summary>
        /// Gets or sets the category of the task type.
        /// </summary>
        public Guid Category { get; protected set; }

        /// <summary>
        /// Gets or sets the order of the task type in its category.
        /// </summary>
        public int Priority { get; protected set; }

        /// <summary>
        /// Gets or sets the name of the task type.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets or sets the description of the task type.
        /// </summary>
        public string Description { get; protected set; }

        /// <summary>
        /// Gets or sets the icon of the task type.
        /// </summary>
        public ImageSource Icon { get; protected set; }

        /// <summary>
        /// Gets or sets the technology the task type belongs to.
        /// </summary>
        public TechnologyType Technology { get; protected set; }

        /// <summary>
        /// Gets or sets the names of the entity types the task configures.
        /// </summary>
        public IList<string> SupportedEntityNames { get; protected set; }

        /// <summary>
        /// Gets or sets the names of the role types the task configures.
        /// </summary>
        public IList<string> SupportedRoleNames { get; protected set; }

        /// <summary>
        /// Gets or sets whether the task type is shown.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Gets the workspace, once it initialized this task extension.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the directory proxy of the workspace, or null.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            get { return (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy; }
        }

        /// <summary>
        /// Gets whether a task of this type can be created now.
        /// </summary>
        public abstract bool CanExecute { get; }

        /// <summary>
        /// Gets whether the task type can be offered.
        /// </summary>
        public virtual bool IsValid => CanExecute;

        /// <summary>
        /// Gets whether task extensions are filed below this one.
        /// </summary>
        public bool HasChildren => m_children.Count > 0;

        /// <summary>
        /// Gets whether this one is a category, which only groups the task extensions filed below it.
        /// </summary>
        public virtual bool IsCategory => false;

        /// <summary>
        /// Gets whether this one only separates two groups of task extensions in a list.
        /// </summary>
        public virtual bool IsSeparator => false;

        /// <summary>
        /// Gets the task extensions filed below this one.
        /// </summary>
        public IList<ITaskExtension> Children => m_children;

        /// <summary>
        /// Gets the name a new task gets, or null for the task type's own name.
        /// </summary>
        public virtual string DefaultTaskName => null;

        /// <summary>
        /// Gets the task types this extension creates.
        /// </summary>
        public abstract List<Guid> TaskTypes { get; }

        /// <summary>
        /// Gets the sub-tasks a task of this type can open on.
        /// </summary>
        public virtual IList<SubTaskExtension> SubTaskExtensions => new List<SubTaskExtension>();

        /// <summary>
        /// Gets the names of the custom items the task type shows.
        /// </summary>
        public virtual IList<string> SupportedCustomItemNames => new List<string>();

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the task extension with its workspace.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Creates a task of this type with a name.
        /// </summary>
        public abstract bool Execute(string name);

        /// <summary>
        /// Creates a task of this type with a name, opened on a sub-task; a task type without sub-tasks ignores it.
        /// </summary>
        public virtual bool Execute(string name, ISubTaskExtension subTask)
        {
            return Execute(name);
        }

        /// <summary>
        /// Files a task extension below this one.
        /// </summary>
        public virtual void Add(ITaskExtension task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }
            m_children.Add(task);
        }

        /// <summary>
        /// Returns this task extension when <paramref name="id"/> is its id, else the one below it with that id, or null.
        /// </summary>
        public virtual ITaskExtension GetChild(Guid id)
        {
            if (id == Id)
            {
                return this;
            }
            foreach (ITaskExtension child in m_children)
            {
                ITaskExtension found = child.GetChild(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion
    }
}
