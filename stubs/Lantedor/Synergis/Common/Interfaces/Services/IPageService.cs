// Stand-in for the client's page service contract (the framework assembly is not here; the workspace hands the
// service in): opens the pages (tasks) of the workspace.
using System;
using Lantedor.Synergis.Common.Interfaces.Tasks;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IPageService
    {
        bool CanExecuteTask(Guid taskType);

        /// <summary>
        /// Shows entities in the tiles of the monitoring page (in a new one when asked); the tiles are cleared first when asked.
        /// </summary>
        void DisplayEntities(System.Collections.Generic.IList<Guid> entities, bool clearTiles, bool displayInNewTask = false);

        /// <summary>
        /// Opens a task of a type on a monitor.
        /// </summary>
        object CreateTask(Guid taskType, Guid monitorId);

        object CreateTask(Guid taskType, Guid taskSubType, string name);

        object CreateTask(Guid taskType, Guid taskSubType, string name, ISubTaskExtension subTask);

        /// <summary>
        /// Whether the user has the privileges a task type needs.
        /// </summary>
        bool HasPrivilege(Guid taskType);

        /// <summary>
        /// Opens a saved task in a new page.
        /// </summary>
        void OpenTask(Guid task);

        bool RenameTask(Guid task, string name);

        bool DeleteTask(Guid task);
    }
}
