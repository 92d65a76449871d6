// Stand-in for the client's home page service contract (the host framework is not here; the workspace hands the
// service in): the task folders of the home page.
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IHomeService
    {
        /// <summary>
        /// The folders of the user's private saved tasks.
        /// </summary>
        List<Lantedor.Platform.Interfaces.Home.IFolderItem> PrivateTaskGroup { get; }

        /// <summary>
        /// The folders of the public saved tasks.
        /// </summary>
        List<Lantedor.Platform.Interfaces.Home.IFolderItem> PublicTaskGroup { get; }

        /// <summary>
        /// The folder the home page shows now.
        /// </summary>
        System.Guid CurrentFolderId { get; set; }

        /// <summary>
        /// Raised when a folder is added, renamed, moved or deleted.
        /// </summary>
        event System.EventHandler FolderModified;

        /// <summary>
        /// Reads the private folders again from the user's layouts.
        /// </summary>
        void BuildPrivateHomeItemHierarchy();

        void BuildPublicHomeItemHierarchy();

        void Refresh();

        bool RenameFolder(System.Guid folder, string name);

        bool DeleteFolder(System.Guid folder);

        bool MoveUserTaskGroup(System.Guid folder, System.Guid destination);

        bool MoveUserTask(System.Guid task, System.Guid destination, System.Guid currentFolder);

        /// <summary>
        /// Whether the user sorts the private tasks by type (rather than by name).
        /// </summary>
        bool RetrieveSortedByPrivate();

        bool RetrieveSortedByPublic();

        /// <summary>
        /// Adds a task to the home page, in the section of the given priority.
        /// </summary>
        void Register(Lantedor.Platform.Interfaces.Home.IHomeItem item, int categoryPriority);

        void UnRegister(Lantedor.Platform.Interfaces.Home.IHomeItem item);

        /// <summary>
        /// Saves whether the tasks of the scope are sorted by type.
        /// </summary>
        void SaveSortByTasks(bool isSortedByType, Lantedor.Synergis.Common.Enumerations.UserTaskScope scope);

        /// <summary>
        /// Puts the item first in the recently used items.
        /// </summary>
        void AddRecentlyUsed(System.Guid item);

        /// <summary>
        /// Reads the private folders again, for the folder tree of the task editor.
        /// </summary>
        void BuildPrivateTreeViewHierarchy();

        /// <summary>
        /// Whether the home page shows the public saved tasks now (rather than the private ones).
        /// </summary>
        bool IsPublicTaskActive { get; set; }

        /// <summary>
        /// The text searched on the home page; it filters <see cref="FilteredItems"/>.
        /// </summary>
        string SearchFilter { get; set; }

        /// <summary>
        /// The groups of the registered items, each showing the items that match <see cref="SearchFilter"/>.
        /// </summary>
        System.Collections.Generic.IEnumerable<Lantedor.Platform.Interfaces.Home.IHomeGroup> FilteredItems { get; }

        /// <summary>
        /// The items the user ran last, the last one first.
        /// </summary>
        System.Collections.ObjectModel.ReadOnlyObservableCollection<Lantedor.Platform.Interfaces.Home.IHomeItem> RecentlyUsedItems { get; }

        /// <summary>
        /// The items the user made favorites.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<Lantedor.Platform.Interfaces.Home.IHomeItem> FavoritesItems { get; }
    }
}
