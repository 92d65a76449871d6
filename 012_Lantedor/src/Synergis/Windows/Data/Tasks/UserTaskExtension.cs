using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace.Pages;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using System.Linq;

namespace Lantedor.Synergis.Windows.Data.Tasks
{
    /// <summary>
    /// Represents a user task extension object.
    /// </summary>
    public class UserTaskExtension : TaskExtension
    {
        #region Fields
        private readonly ITaskDescriptor m_descriptor;
        #endregion

        #region Public Properties
        /// <summary>
        /// Indicates if the task can be executed or not.
        /// </summary>
        public override bool CanExecute
        {
            get
            {
                if (Workspace == null || !Workspace.IsInitialized)
                    return false;

                var workspace = (IWorkspace)Workspace;

                // When running on Client Edition, ensure that the user has the "WORKSPACE_CHANGE" privilege in order to create new task.
                // Otherwise, it would mean that the task would not have a partition, and the services would not know which "mode" the application is currently in.
                var hasPrivilege = ((IApplicationAware)workspace).ApplicationType != ApplicationType.SynergisClientEdition ||
                                   workspace.Privileges.HasPrivilege(Privilege.ChangeWorkspace);

                // Also, if the workspace is connected (meaning on the Oracle/Security Center II SDKs) without the proper privilege, it's not possible to create task.
                if (Workspace.IsConnected && !hasPrivilege)
                    return false;

                // If we have sub-tasks defined, but the currently logged-on session has no authority to see those, then we need to return false, to prevent creating a task that won't have any task available to select.
                if (m_descriptor.ConfigurationPageAttribute?.SubTasks.Count > 0 && SubTaskExtensions.Count == 0)
                    return false;

                var pageService = Workspace.Services.Get<IPageService>();
                return pageService != null && pageService.CanExecuteTask(Id);
            }
        }

        /// <summary>
        /// Gets the name of the action when it's executed through the UI (like a button).
        /// </summary>
        /// <remarks>
        /// If no default task name is provided (null), then the name property will be used instead.
        /// </remarks>
        public override string DefaultTaskName => null;

        /// <summary>
        /// Indicated if the task is valid and ready for display.
        /// </summary>
        public override bool IsValid => CanExecute && IsVisible;

        /// <summary>
        /// Gets the list of subtasks the task extension supports.
        /// </summary>
        /// <value>The sub tasks.</value>
        public override IList<SubTaskExtension> SubTaskExtensions
        {
            get
            {
                var subTaskExtensions = new List<SubTaskExtension>();

                if (m_descriptor.ConfigurationPageAttribute != null)
                {
                    // Note that a subtask can be an Enum, or an EntityType in case we are looking for a particular Entity type that isn't EntityType 12 (aka Entity) :
                    foreach (object subTask in m_descriptor.ConfigurationPageAttribute.GetAvailableSubTasks(Proxy))
                    {
                        bool isSubTaskAvailable = false;

                        Enum subTaskAsEnum = subTask as Enum;
                        if (subTaskAsEnum != null)
                        {
                            isSubTaskAvailable = IsSubTaskAvailable(subTaskAsEnum);
                        }

                        // First level of filtering here, hide sub-tasks that require elevated privileges while the user is not admin :
                        if (isSubTaskAvailable && Proxy != null)
                        {
                            var entityType = subTask as EntityType?;
                            if (entityType != null)
                            {
                                // Require View privilege on the entity type
                                isSubTaskAvailable = Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, entityType.Value);
                            }
                            else if (subTaskAsEnum != null)
                            {
                                // Now we can assume that we are looking for an Enum that is related to an entity (if the enum IsSub somethings)
                                var subTaskEntityAttributes = subTaskAsEnum.GetFieldAttributes<SubTaskEntitiesAttribute>();
                                if (subTaskEntityAttributes != null && subTaskEntityAttributes.Length > 0)
                                {
                                    SubTaskEntitiesAttribute subTaskEntityAttribute = subTaskEntityAttributes[0];

                                    // If the sub task defined some entity types, but has none, or just Entity (id == 12), then we can safely assume that it is not support any entities :
                                    if (subTaskEntityAttribute?.EntityTypes != null && subTaskEntityAttribute.EntityTypes.Length > 0 && !subTaskEntityAttribute.EntityTypes.Except(((EntityType)EntityType.Entity).ObjectToList()).Any(type => Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.View, type)))
                                    {
                                        isSubTaskAvailable = false;
                                    }
                                }
                            }
                        }

                        // Add the sub-task support only if it's available for selection :
                        if (isSubTaskAvailable)
                        {
                            subTaskExtensions.Add(new SubTaskExtension(subTask));
                        }
                    }
                }

                return subTaskExtensions;
            }
        }

        bool IsSubTaskAvailable(Enum e)
        {
            bool isSubTaskAvailable = true;

            if (Proxy != null && !Proxy.IsAdministrator)
            {
                AccessReservedToAdminAttribute[] accessReservedToAdminAttributes = e.GetFieldAttributes<AccessReservedToAdminAttribute>();
                if (accessReservedToAdminAttributes != null && accessReservedToAdminAttributes.Length > 0)
                {
                    AccessReservedToAdminAttribute accessReservedToAdminAttribute = accessReservedToAdminAttributes[0];
                    if (accessReservedToAdminAttribute != null)
                    {
                        isSubTaskAvailable = false;
                    }
                }
            }

            // Second level of filtering, if the task is available for the user, then we need to check if it's available to the current SC system, for example : the client app is giving the support for a particular sub-task, but the server is not.
            // This is particularly important for the client, who uses the same model as the server, to see what tasks can be created or not.
            if (isSubTaskAvailable)
            {
                // If the task supports a particular flags on the sub task, then we need to make sure that the proxy is connected to a SC system that can handle the feature :
                FeatureAvailabilityAttribute[] featureAvailabilityAttributes = e.GetFieldAttributes<FeatureAvailabilityAttribute>();
                if (featureAvailabilityAttributes != null)
                {
                    foreach (FeatureAvailabilityAttribute featureAvailabilityAttribute in featureAvailabilityAttributes)
                    {
                        if (!FeatureAvailabilityManager.Instance.IsAvailable(featureAvailabilityAttribute.Features))
                        {
                            // If one of the features specified in the attribute is not available, then, the sub task is not considered available.
                            isSubTaskAvailable = false;
                            break;
                        }
                    }
                }
            }

            return isSubTaskAvailable;
        }

        /// <summary>
        /// Gets the list of custom items the task extension supports.
        /// </summary>
        public override IList<string> SupportedCustomItemNames
        {
            get
            {
                var result = new List<string>();

                if (m_descriptor.ConfigurationPageAttribute != null)
                {
                    foreach (TaskCustomItem customItem in m_descriptor.ConfigurationPageAttribute.SupportedCustomItems)
                    {
                        EnumerationAttribute customItemEnum = customItem.GetEnumerationAttribute();
                        if (customItemEnum != null)
                        {
                            result.Add(TLanguage.GetString(customItemEnum.ResourceId));
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the list of supported task type.
        /// </summary>
        public override List<Guid> TaskTypes => new List<Guid> { Id };
        #endregion

        #region Constructor and Finalizer
        /// <summary>
        /// Initializes a new instance of the <see cref="UserTaskExtension"/> class from a task descriptor.
        /// </summary>
        public UserTaskExtension(ITaskDescriptor descriptor)
        {
            m_descriptor = descriptor;
            Id = descriptor.Identifier;
            Category = descriptor.Category;
            Priority = descriptor.Order;
            Name = descriptor.Name;
            Description = descriptor.Description;
            Icon = descriptor.Thumbnail;
            Technology = descriptor.Technology;
            SupportedEntityNames = descriptor.SupportedEntityNames;
            SupportedRoleNames = descriptor.SupportedRoleNames;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Executes the task with the specified name.
        /// </summary>
        /// <param name="name">The name of the new task.</param>
        /// <returns><see cref="bool"/>. It indicates that the task has been successfully created.</returns>
        public override bool Execute(string name)
        {
            if (!Workspace.IsInitialized)
                return false;

            var pageService = Workspace.Services.Get<IPageService>();
            if (pageService != null)
            {
                var userTask = pageService.CreateTask(Id, Guid.Empty, name);
                return userTask != null;
            }
            return false;
        }

        /// <summary>
        /// Executes the task with the specified name and sub-task.
        /// </summary>
        /// <param name="name">The name of the new task.</param>
        /// <param name="subTask">The sub-task of the new task.</param>
        /// <returns><see cref="bool"/>. It indicates that the task has been successfully created.</returns>
        public override bool Execute(string name, ISubTaskExtension subTask)
        {
            if (!Workspace.IsInitialized)
                return false;

            var pageService = Workspace.Services.Get<IPageService>();
            if (pageService != null)
            {
                var userTask = pageService.CreateTask(Id, Guid.Empty, name, subTask);
                return userTask != null;
            }
            return false;
        }
        #endregion
    }
}
