/*
 * Builds the lists of saved tasks shown on the home page. Private tasks come from the current
 * user's serialized XML layouts. Public tasks come from an entity query over all user task
 * entities, followed by a per-id lookup and a privilege check. Both paths resolve the descriptor
 * from the task sub-type when it is set, else from the task type, and keep only tasks whose
 * descriptor supports the workspace's application type. Initialize must run first, because Proxy
 * and both loaders read through Workspace.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Interfaces.Home;
using Lantedor.Platform.Windows.Controls.HomePage.Resources;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Synergis.Windows.Data.Tasks;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls.HomePage
{
    /// <summary>
    /// Base class for Home task helpers
    /// </summary>
    public class SavedTasksHelper
    {
        /// <summary>
        /// Reference to the workspace service.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            // Read through Workspace on every access, so it follows the workspace's current proxy
            // and throws if Initialize hasn't been called.
            get { return Workspace.Proxy; }
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Null is rejected here, so after a successful Initialize the loaders never see a null
            // Workspace.
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            Workspace = workspace;
        }

        /// <summary>
        /// Loads the private tasks.
        /// </summary>
        public IEnumerable<ITaskTemplateItem> LoadPrivateTasks()
        {
            var list = new List<ITaskTemplateItem>();
            var serializationService = Workspace.Services.Get<Epsilon.Common.Interfaces.Serialization.ISerializationService>();
            // The service is only checked for presence; without it the method returns an empty
            // list.
            if (serializationService != null)
            {
                var userLayouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
                if (userLayouts != null)
                {
                    var pageService = Workspace.Services.Get<IPageService>();
                    foreach (UserTask task in userLayouts.PrivateTasks)
                    {
                        // A non-empty sub-type takes precedence: for example, a task with TaskType
                        // A and TaskSubType Guid.Empty is looked up by A.
                        var taskDescriptor = TaskProvider.GetTaskDescriptor(task.TaskSubType != Guid.Empty ? task.TaskSubType : task.TaskType);
                        if (taskDescriptor != null && taskDescriptor.SupportedApplications.Contains(Workspace.ApplicationType))
                        {
                            list.Add(new UserTaskItem(Workspace, pageService, task, taskDescriptor.Thumbnail, task.LogicalId));
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Loads the public tasks.
        /// </summary>
        public IEnumerable<ITaskTemplateItem> LoadPublicTasks()
        {
            var taskList = new List<ITaskTemplateItem>();

            // The id list comes back empty when the type query fails or finds nothing, so the loop
            // below is skipped and an empty list is returned.
            var taskIdList = PrefetchUserTasks();

            var pageService = Workspace.Services.Get<IPageService>();

            foreach (var taskGuid in taskIdList)
            {
                // Entities that can't be resolved are skipped rather than failing the whole load.
                var ibrBusinessObject = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);
                if (ibrBusinessObject != null)
                {
                    var taskType = ibrBusinessObject.TaskSubType != Guid.Empty ? ibrBusinessObject.TaskSubType : ibrBusinessObject.TaskType;
                    // Tasks whose type the page service grants no privilege for are left out
                    // before their descriptor is looked up.
                    if (pageService.HasPrivilege(taskType))
                    {
                        var taskDescriptor = TaskProvider.GetTaskDescriptor(taskType);
                        if (taskDescriptor != null && taskDescriptor.SupportedApplications.Contains(Workspace.ApplicationType))
                        {
                            taskList.Add(new UserTaskItem(Workspace, pageService, ibrBusinessObject, taskDescriptor.Thumbnail, ibrBusinessObject.LogicalID));
                        }
                    }
                }
            }
            return taskList;
        }

        /// <summary>
        /// Queries the ids of all user task entities, then issues one batched Guid query for those
        /// ids, asking for entity flags and public restrictions.
        /// </summary>
        private List<Guid> PrefetchUserTasks()
        {
            var taskIdList = new List<Guid>();

            var entityQueryType = new EntityTypeQuery();
            entityQueryType.QueryTypeData.Add(new EntityTypeQueryData(EntityType.UserTask));
            var entityTypeQueryResult = Proxy.EntityManager.ExecuteEntityQuery(entityQueryType);
            if (entityTypeQueryResult.Successful)
            {
                if (entityTypeQueryResult.Results.Count > 0)
                {
                    taskIdList.AddRange(entityTypeQueryResult.Results);

                    var validFlags = ValidFlags.EntityFlags;
                    validFlags |= ValidFlags.PublicRestrictionsIncluded;

                    var entityGuidQuery = new EntityGuidQuery();
                    //Add our list of Guids to be fetched
                    foreach (Guid taskId in entityTypeQueryResult.Results)
                    {
                        entityGuidQuery.QueryData.Add(taskId, new EntityGuidQueryData(taskId, EntityType.UserTask, validFlags));
                    }
                    // The result of this batched query isn't read; the returned list is the id
                    // list from the type query alone.
                    Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
                }
            }
            return taskIdList;
        }
    }
}
