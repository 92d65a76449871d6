// Stand-in for the workspace host's task contract (the host framework is not here): a kind of task the user can open,
// and the kinds below it.
using System;

namespace Lantedor.Workspace.Tasks
{
    public interface ITaskExtension
    {
        Guid Id { get; }

        string Name { get; }

        bool CanExecute { get; }

        bool Execute(string name);

        /// <summary>
        /// This task or the one below it whose id is <paramref name="id"/>, or null.
        /// </summary>
        ITaskExtension GetChild(Guid id);

        /// <summary>The category (task extension) this one is filed under.</summary>
        Guid Category { get; }

        /// <summary>Files a task extension below this one.</summary>
        void Add(ITaskExtension task);

        /// <summary>
        /// Whether the task can be shown (its module is loaded and the user may use it).
        /// </summary>
        bool IsValid { get; }

        /// <summary>Whether task extensions are filed below this one.</summary>
        bool HasChildren { get; }

        /// <summary>Whether this one is a category: it only groups the task extensions filed below it.</summary>
        bool IsCategory { get; }

        /// <summary>Whether this one only separates two groups of task extensions in a list.</summary>
        bool IsSeparator { get; }
    }
}
