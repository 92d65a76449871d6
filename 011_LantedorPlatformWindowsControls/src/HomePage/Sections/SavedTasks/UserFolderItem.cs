using Lantedor.Sentinel.Common.Interfaces.Tasks;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Workspace;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks
{
    /// <summary>
    /// Container for user folder data to easily access the folder and all its fields
    /// </summary>
    public class UserFolderItem : UserHomeItem
    {
        /// <summary>
        /// The task used to execute a folder
        /// </summary>
        private ExistingTask Task { get; set; }

        /// <summary>
        /// Contains the different tasks that this folder contains.
        /// </summary>
        public List<Guid> ChildHomeItem { get; set; }

        /// <inheritdoc/>
        public override Guid HomeId
        {
            get
            {
                return m_userFolderId;
            }
        }

        /// <inheritdoc/>
        public override ImageSource HomeIcon
        {
            get
            {
                return Thumbnail;
            }
        }

        /// <summary>
        /// Gets whether the folder is a public task group.
        /// </summary>
        public bool IsPublicTaskGroup { get; private set; }

        /// <summary>
        /// Service used to delete, move and rename the folder.
        /// </summary>
        public IHomeService HomeService { get; private set; }

        /// <summary>
        /// Gets the thumbnail of the current folder.
        /// </summary>
        public ImageSource Thumbnail { get; private set; }

        /// <inheritdoc/>
        public override bool Execute()
        {
            Task.RefreshData(HomeId);
            return false;
        }

        /// <inheritdoc/>
        public override bool Delete()
        {
            var success = false;

            if (HomeService != null)
            {
                success = HomeService.DeleteFolder(HomeId);
            }

            return success;
        }

        /// <inheritdoc/>
        public override bool Move(Guid destinationId, Guid currentTaskGroupLocation)
        {
            var success = false;

            if (HomeService != null)
            {
                success = HomeService.MoveUserTaskGroup(HomeId, destinationId);
            }

            return success;
        }

        /// <inheritdoc/>
        public override bool Execute(IHomeSubItem subItem)
        {
            return Execute();
        }

        /// <inheritdoc/>
        public override bool Rename(string name)
        {
            var success = false;

            if (HomeService != null)
            {
                success = HomeService.RenameFolder(HomeId, name);
            }

            if (success)
            {
                Name = name;
            }

            UpdateFields();
            return success;
        }

        /// <summary>
        /// The guid of the task group.
        /// </summary>
        private Guid m_userFolderId = Guid.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserFolderItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace used to find the required services.</param>
        /// <param name="folderName">The name of the task group.</param>
        /// <param name="folderGuid">They guid of the task group.</param>
        /// <param name="task">The task used to execute the task group.</param>
        /// <param name="thumbnail">Source of the thumbnail associated to the task group.</param>
        public UserFolderItem(IWorkspace workspace, string folderName, Guid folderGuid, ExistingTask task, ImageSource thumbnail)
        {
            Workspace = workspace;
            HomeService = Workspace.Services.Get<IHomeService>();

            Name = folderName;
            Thumbnail = thumbnail;
            Task = task;
            HomeItemType = HomeItemType.UserFolder;

            m_userFolderId = folderGuid;
            ChildHomeItem = new List<Guid>();

            UpdateFields();
        }

        private void UpdateFields()
        {
            var fields = new List<string>();
            fields.Add(Name);
            Fields = fields;
        }
    }
}
