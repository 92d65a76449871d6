/*
 * Presents one saved user task as a home-page item, mapping the task's identity, name, icon and
 * type onto the home-item members. The constructor does most of the work: it stores the task and
 * services, looks up the task descriptor for the type name, technology and hierarchy, decides
 * availability from the workspace task extension and the page-service privilege, and builds the
 * searchable Fields list. Delete, Execute and Rename go to the page service by the task's Guid,
 * while Move goes to the home service, which may be absent.
 */
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Platform.Windows.Controls.HomePage.Sections.SavedTasks;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Tasks;
using Lantedor.Workspace;
using Lantedor.Workspace.Tasks;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    public sealed class UserTaskItem : UserHomeItem
    {
        public override Guid EntityGuid
        {
            get
            {
                return m_userTaskId;
            }
        }
        public override string HomeHierarchy
        {
            get
            {
                return m_hierarchy;
            }
        }
        public override ImageSource HomeIcon
        {
            get
            {
                return Thumbnail;
            }
        }
        /// <summary>
        /// HomeId and EntityGuid are both the task's Guid, captured in the constructor.
        /// </summary>
        public override Guid HomeId
        {
            get
            {
                return EntityGuid;
            }
        }
        /// <summary>
        /// Returns a fresh empty list on every read, so changes made by a caller have no effect on
        /// the item.
        /// </summary>
        public override List<Lantedor.Platform.Interfaces.Home.IHomeSubItem> HomeSubItems
        {
            get
            {
                // No subitems.
                return new List<IHomeSubItem>();
            }
        }
        public override TechnologyType HomeTechnology
        {
            get
            {
                return m_technology;
            }
        }
        public override bool IsAvailable { get; set; }
        public override bool IsFavorite
        {
            get
            {
                return (bool)GetValue(IsFavoriteProperty);
            }
            set
            {
                SetValue(IsFavoriteProperty, value);
            }
        }
        /// <summary>
        /// Mirrors IsAvailable, which is computed once in the constructor and can later be changed
        /// through its setter.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return IsAvailable;
            }
        }
        public IPageService PageService { get; private set; }
        public IHomeService HomeService { get; private set; }
        public override int SearchRelevance { get; set; }
        public IUserTask Task { get; private set; }
        public override Guid TaskSubType
        {
            get
            {
                if (Task != null)
                {
                    return Task.TaskSubType;
                }

                return Guid.Empty;
            }
        }
        public override Guid TaskType
        {
            get
            {
                if (Task != null)
                {
                    return Task.TaskType;
                }

                return Guid.Empty;
            }
        }
        public ImageSource Thumbnail { get; private set; }
        /// <summary>
        /// Example: a task with TaskType A and an empty TaskSubType yields A, while one with a
        /// non-empty subtype B yields B. This Guid drives the extension lookup and the privilege
        /// check in the constructor.
        /// </summary>
        public override Guid Type
        {
            get
            {
                if (Task == null)
                {
                    return Guid.Empty;
                }

                if (Task.TaskSubType != Guid.Empty)
                {
                    // Return subtype, which is extend on task type in workspace
                    return Task.TaskSubType;
                }
                else
                {
                    // Return tasktype if subtype does not exist.
                    return Task.TaskType;
                }
            }
        }
        public string TypeName { get; private set; }
        private string m_hierarchy = string.Empty;
        private TechnologyType m_technology;
        private Guid m_userTaskId = Guid.Empty;

        public static readonly DependencyProperty IsFavoriteProperty =
            DependencyProperty.Register("IsFavorite", typeof(bool), typeof(UserTaskItem), new PropertyMetadata(false));

        /// <summary>
        /// Holds the text form of the optional logical id. It is null when none was given, which
        /// keeps it out of Fields.
        /// </summary>
        private string LogicalId;

        /// <summary>
        /// task must be non-null because task.Guid is read directly. TaskType and TaskSubType read
        /// Task, so Task is assigned before the descriptor lookup that uses them.
        /// </summary>
        public UserTaskItem(IWorkspace workspace, IPageService pageService, IUserTask task, ImageSource thumbnail, int? logicalId = null)
        {
            Workspace = workspace;
            // Get pageService
            PageService = pageService;
            HomeService = Workspace.Services.Get<IHomeService>();

            m_userTaskId = task.Guid;
            // Store the task
            Task = task;
            Name = task.Name;
            // For example, logicalId 42 is stored as "42".
            if (logicalId != null)
                LogicalId = logicalId.ToString();
            
            Thumbnail = thumbnail;
            HomeItemType = HomeItemType.Task;

            #region TYPE Name

            // With no descriptor, TypeName is empty, the technology is None and the hierarchy is
            // empty. A descriptor whose Hierarchy is null also gives an empty hierarchy.
            Lantedor.Synergis.Common.Interfaces.Tasks.ITaskDescriptor taskDescriptor = TaskProvider.GetTaskDescriptor(TaskType, TaskSubType);
            TypeName = taskDescriptor != null ? taskDescriptor.Name : "";
            m_technology = taskDescriptor != null ? taskDescriptor.Technology : TechnologyType.None;
            m_hierarchy = taskDescriptor != null && taskDescriptor.Hierarchy != null ? taskDescriptor.Hierarchy : string.Empty;
            #endregion

            #region IsAvailable

            // Is open tile task available
            ITaskExtension taskInstance = Workspace.TaskExtensions.GetChild(Type);
            // The item is available only if the workspace has a valid task extension for Type and
            // the page service grants privilege for that same Type.
            bool isTaskAvailable = taskInstance != null && taskInstance.IsValid;

            // Check if the user has privilege to open the task
            IsAvailable = PageService.HasPrivilege(Type) && isTaskAvailable;
            #endregion

            // Runs last so that Name, TypeName and LogicalId are already set.
            UpdateFields();
        }

        public override bool Delete()
        {
            bool ret = PageService.DeleteTask(this.EntityGuid);
            return ret;
        }

        public override bool Execute()
        {
            // Execute the page
            PageService.OpenTask(this.EntityGuid);

            // OpenTask's outcome is not consulted; true is returned every time.
            return true;
        }

        public override bool Execute(IHomeSubItem subItem)
        {
            // There are no subitems, so the subitem argument is ignored.
            return Execute();
        }

        public override bool Rename(string name)
        {
            bool succeeded = PageService.RenameTask(EntityGuid, name);
            if (succeeded)
            {
                Name = name;
            }
            // Fields are rebuilt either way. On failure Name is unchanged, so they keep their old
            // values.
            UpdateFields();
            return succeeded;
        }

        public override bool Move(Guid destinationId, Guid currentTaskGroupLocation)
        {
            bool succeed = false;

            // HomeService comes from the workspace service lookup and may be null, in which case
            // false is returned.
            if (this.HomeService != null)
                succeed = this.HomeService.MoveUserTask(this.EntityGuid, destinationId, currentTaskGroupLocation);

            return succeed;
        }

        /// <summary>
        /// Example: name N, type name T and logical id 7 give the list N, T, "7". Without a logical
        /// id the list is just N, T.
        /// </summary>
        private void UpdateFields()
        {
            //Always put Name in the list, to avouid breaking other logic that rely on
            //Name in first item of list
            var fields = new List<string>();
            fields.Add(Name);
            fields.Add(TypeName);
            //If we have a LogicalId, add it as well
            if (LogicalId != null)
            fields.Add(LogicalId);
            
            this.Fields = fields;
        }
    }
}
