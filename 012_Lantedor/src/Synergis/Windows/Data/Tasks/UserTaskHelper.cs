#region Using Directives

using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.User;
using Lantedor.Serialization;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;

#endregion

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// Represents a class that offers some helper for user task in general (create, delete, edit, etc...)
    /// It's different from a the UserTaskExtension class, which actually represents the task as an entity.
    /// </summary>
    public class UserTaskHelper
    {
        /// <summary>
        /// Gets the workspace this helper has been created with.
        /// </summary>
        public IWorkspace Workspace { get; }

        /// <summary>
        /// Gets the SC proxy.
        /// </summary>
        public IDatastoreProxy Proxy { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTaskHelper"/> using the specified workspace.
        /// </summary>
        /// <param name="workspace"></param>
        public UserTaskHelper(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, nameof(workspace));
            Workspace = workspace;

            Proxy = Workspace.Proxy;
        }

        /// <summary>
        /// Returns a specified user task, if it exists, null otherwise.
        /// </summary>
        /// <param name="taskGuid">The guid of the task to find.</param>
        /// <returns></returns>
        public IUserTask GetTask(Guid taskGuid)
        {
            return GetTask(taskGuid, Proxy.CurrentUserGuid);
        }

        /// <summary>
        /// Returns a specified user task, if it exists, null otherwise.
        /// </summary>
        /// <param name="taskGuid">The guid of the task to find.</param>
        /// <param name="userGuid">The guid of the user that hold that task in his task list. Use only for private task.</param>
        /// <returns></returns>
        public IUserTask GetTask(Guid taskGuid, Guid userGuid)
        {
            if (taskGuid == Guid.Empty)
                return null;

            if (!Proxy.Login.IsLoggedOn)
                return null;

            IUserTask task = null;

            // Step 1: Validate if task exist as nonreplicating entity
            if (Proxy.EntityManager.EntityExist(taskGuid, true))
                task = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);

            else
            {
                // Step 2: Validate if task exist in private user task list
                var user = Proxy.EntityManager.GetEntity<IBOUser>(userGuid);
                if (user != null)
                {
                    var layouts = UserLayouts.Deserialize(user.XmlLayouts);
                    task = layouts.PrivateTasks.Find(obj => obj.Guid == taskGuid);
                }
            }

            return task;
        }

        /// <summary>
        /// Delete a specified task.
        /// </summary>
        /// <param name="taskGuid">The guid of the task to delete.</param>
        /// <returns>True if deleted, false otherwise.</returns>
        public bool DeleteTask(Guid taskGuid)
        {
            if (!Proxy.Login.IsLoggedOn)
                return false;

            var saveRequired = false;

            // Step 1: Validate if task exist as nonreplicating entity and delete it
            if (Proxy.EntityManager.EntityExist(taskGuid, true))
                saveRequired = Proxy.EntityManager.RemoveEntity(taskGuid);
            else
            {
                // Step 2: Validate if task exist in private user task list
                var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
                var index = layouts.PrivateTasks.FindIndex(obj => obj.Guid == taskGuid);
                if (index >= 0)
                {
                    layouts.PrivateTasks.RemoveAt(index);
                    Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
                    saveRequired = true;
                }
            }

            return saveRequired;
        }

        /// <summary>
        /// Retrieves the scope of a task. Returns the default scope if the user task cannot be found.
        /// </summary>
        /// <param name="userTask">A user task guid.</param>
        /// <param name="user">A user guid.</param>
        /// <returns>The scope of the task (Public or Private).</returns>
        public UserTaskScope GetScope(Guid userTask, Guid user)
        {
            var scope = default(UserTaskScope);

            if (userTask != Guid.Empty)
            {
                // Step 1: Validate if task exist as nonreplicating entity
                if (Proxy.EntityManager.EntityExist(userTask, true))
                    scope = UserTaskScope.Public;
                else
                {
                    // Step 2: Validate if task exist in private user task list
                    var entity = Proxy.EntityManager.GetEntity<IBOUser>(user);
                    if (entity != null)
                    {
                        var service = Workspace.Services.Get<IHomeService>();
                        if (service != null)
                        {
                            var layouts = UserLayouts.Deserialize(entity.XmlLayouts);
                            if (layouts.PrivateTasks.Exists(obj => obj.Guid == userTask))
                                scope = UserTaskScope.Private;
                            else if (service.PrivateTaskGroup.Exists(obj => obj.Guid == userTask))
                                scope = UserTaskScope.Private;
                            else if (service.PublicTaskGroup.Exists(obj => obj.Guid == userTask))
                                scope = UserTaskScope.Public;
                        }
                    }
                }
            }

            return scope;
        }

        /// <summary>
        /// Retrieves the scope of a task for current user. Returns the default scope if the user task cannot be found.
        /// </summary>
        /// <param name="userTask">A user task guid.</param>
        /// <returns>The scope of the task (Public or Private).</returns>
        public UserTaskScope GetScope(Guid userTask)
        {
            return GetScope(userTask, Proxy.CurrentUserGuid);
        }

        /// <summary>
        /// Rename a user task.
        /// </summary>
        /// <param name="taskGuid">The guid of the task to edit.</param>
        /// <param name="name">The new name of the task.</param>
        /// <returns>True if task is revamed, false otherwise.</returns>
        public bool RenameTask(Guid taskGuid, string name)
        {
            if (taskGuid == Guid.Empty || string.IsNullOrEmpty(name))
                return false;

            if (!Proxy.Login.IsLoggedOn)
                return false;

            var saveRequired = false;

            // Step 1: Validate if task exist as nonreplicating entity
            if (Proxy.EntityManager.EntityExist(taskGuid, true))
            {
                var task = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);
                if (task != null)
                {
                    task.Name = name;
                    saveRequired = true;
                }
            }
            else
            {
                // Step 2: Validate if task exist in private user task list
                var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
                var task = layouts.PrivateTasks.Find(obj => obj.Guid == taskGuid);
                if (task != null)
                {
                    task.Name = name;
                    Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
                    saveRequired = true;
                }
            }

            if (saveRequired)
                saveRequired = Proxy.EntityManager.SafeUpdateDS();

            return saveRequired;
        }

        /// <summary>
        /// Returns a list of all public user tasks.
        /// </summary>
        /// <returns>List of Guid.</returns>
        public List<Guid> GetPublicTasks()
        {
            var query = new Sentinel.Common.DataSet.EntityQuery.EntityTypeQuery();
            query.QueryTypeData.Add(new Sentinel.Common.DataSet.EntityQuery.EntityTypeQueryData(EntityType.UserTask));
            var result = Proxy.EntityManager.ExecuteEntityQuery(query);

            // Note : Remove Default User Tasks.
            var guidList = result.Results;
            for (var i = guidList.Count - 1; i >= 0; i--)
            {
                if (guidList[i].IsDefaultSystemGuid())
                    guidList.RemoveAt(i);
            }

            return guidList;
        }

        /// <summary>
        /// Creates a task in the public or private lists.
        /// </summary>
        /// <param name="name">Name of the task.</param>
        /// <param name="type">Type of the task.</param>
        /// <param name="subType">Subtype of the task.</param>
        /// <param name="context">Context of the task (XML string).</param>
        /// <param name="partition">Partition of the task.</param>
        /// <param name="isPrivate"></param>
        /// <returns>The task.</returns>
        public IUserTask CreateTask(string name, Guid type, Guid subType, string context, Guid partition, bool isPrivate)
        {
            if (!Proxy.Login.IsLoggedOn)
                return null;

            // Create task
            IUserTask t = null;
            if (isPrivate == false)
            {
                var p = Proxy.EntityManager.GetEntity<IBOPartition>(partition);
                if (p != null)
                {
                    t = Proxy.EntityManager.CreateEntity<IBOUserTask>(EntityType.UserTask);
                    if (t != null)
                    {
                        t.Name = name;
                        t.TaskType = type;
                        t.TaskSubType = subType;
                        t.Context = context;
                        p.AddChild(t.Guid);
                    }

                    Proxy.EntityManager.CurrentUser.LastSelectedPartition = partition;
                }
            }
            else
            {
                var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
                if (layouts != null)
                {
                    t = UserTask.Create(name, type, subType, context);
                    layouts.PrivateTasks.Add(t as UserTask);
                    Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
                }
            }

            return t;
        }

        /// <summary>
        /// Creates a task in the public or private lists.
        /// </summary>
        /// <param name="name">Name of the task.</param>
        /// <param name="type">Type of the task.</param>
        /// <param name="context">Context of the task (XML string).</param>
        /// <param name="partition">Partition of the task.</param>
        /// <param name="isPrivate"></param>
        /// <returns>The task.</returns>
        public IUserTask CreateTask(string name, Guid type, string context, Guid partition, bool isPrivate)
        {
            return CreateTask(name, type, subType: Guid.Empty, context, partition, isPrivate);
        }

        /// <summary>
        /// Saves a task.
        /// </summary>
        /// <param name="taskGuid">The guid of the task to save.</param>
        /// <param name="context">Context of the task (XML string).</param>
        /// <returns>True if updated, false otherwise.</returns>
        public bool SaveTask(Guid taskGuid, string context)
        {
            var saveRequired = false;

            // Step 1: Validate if task exist as nonreplicating entity
            if (Proxy.EntityManager.EntityExist(taskGuid, true))
            {
                var task = Proxy.EntityManager.GetEntity<IBOUserTask>(taskGuid);
                if (task != null)
                {
                    task.Context = context;
                    saveRequired = true;
                }
            }
            else
            {
                // Step 2: Validate if task exist in private user task list
                var layouts = UserLayouts.Deserialize(Proxy.EntityManager.CurrentUser.XmlLayouts);
                var task = layouts.PrivateTasks.Find(obj => obj.Guid == taskGuid);
                if (task != null)
                {
                    task.Context = context;
                    Proxy.EntityManager.CurrentUser.XmlLayouts = layouts.Serialize();
                    saveRequired = true;
                }
            }

            return saveRequired;
        }
    }
}
