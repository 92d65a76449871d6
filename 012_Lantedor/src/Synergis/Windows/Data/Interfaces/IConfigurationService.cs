#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

using Lantedor.Platform.Interfaces.DrillDown;

using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.CopyConfig;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Windows.Controls.CustomWindow;
using Lantedor.Windows.Controls.Wizards;
using Lantedor.Windows.Forms;
using Lantedor.Workspace.Services;

#endregion

namespace Lantedor.Synergis.Windows.Data.Interfaces
{
    /// <summary>
    /// Sends notifications when corresponding events happen.
    /// </summary>
    /// <event cref="ConfigurationChanged">Occurs when configuration has changed.</event>
    /// <event cref="ConfigurationUnchanged">Occurs when configuration has been unchanged.</event>
    /// <event cref="AddAdditionalConfigurationPages">Occurs when a new configuration page is added.</event>
    public interface IConfigurationService : IService, Lantedor.Workspace.IWorkspaceExtension, IDisposable
    {
        #region Public Events

        /// <summary>
        /// Occurs when a new configuration page is added.
        /// </summary>
        event EventHandler<AddAdditionalConfigurationPageEventArgs> AddAdditionalConfigurationPages;

        /// <summary>
        /// Occurs when configuration has changed.
        /// </summary>
        event EventHandler ConfigurationChanged;

        /// <summary>
        /// Occurs when configuration has been unchanged.
        /// </summary>
        event EventHandler ConfigurationUnchanged;

        /// <summary>
        /// Occurs when a task settings have change.
        /// </summary>
        event EventHandler TaskChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether the configuration has pending modifications.
        /// </summary>
        bool IsConfigurationDirty { get; }

        #endregion Public Properties

        #region Public Methods

        IList<IEntityConfigurationPage> AddAdditionnalConfigurationPages(IBOEntity entity, IWorkspace workspace);

        /// <summary>
        /// Determines whether the current user has specified privilege on all entities in the given partition.
        /// </summary>
        /// <param name="insert">Whether or not to consider insert privileges</param>
        /// <returns>
        /// 	<c>true</c> if this instance can alter entities partition;
        ///  <c>false</c> otherwise.
        /// </returns>
        bool CanAlterEntitiesInPartition(Guid currentUserGuid, IList<IBOEntity> entities,
            IBOPartition partition, bool insert);

        /// <summary>
        /// Checks if the selected entities can be deleted
        /// </summary>
        /// <returns>
        /// true if the selection can be deleted, false otherwise
        /// </returns>
        /// <remarks>
        /// The method will show messageboxes to the user in case the delete request is not authorized
        /// Possible reasons:
        /// - Insufficient user privileges
        /// - More then one type of entity is being deleted, which is not allowed
        /// - Can't delete a role because it's the only one of that type in the system
        /// - Can't delete a role because it's in use by an entity
        /// </remarks>
        bool CanDeleteSelectedEntities();

        /// <summary>
        /// Commits the changes.
        /// </summary>
        void Commit();

        /// <summary>
        /// Creates a configuration control.
        /// </summary>
        /// <param name="entityType">The type of the entity to find the tab type from.</param>
        /// <returns>Configuration page.</returns>
        IConfigurationTabPage CreateConfigurationControl(EntityType entityType);

        /// <summary>
        /// Creates the copy config provider.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>copy config provider</returns>
        ICopyConfigProvider CreateCopyConfigProvider(EntityType entityType);

        /// <summary>
        /// Creates a drill down object.
        /// </summary>
        /// <param name="entityType">The type of the entity to get the drill down object from.</param>
        /// <returns>Drillown  object.</returns>
        IDrillDown CreateEntityDrillDown(EntityType entityType);

        /// <summary>
        /// Creates a new dialog box instance to add or edit entities.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <returns>Dialog box instance.</returns>
        CustomWindow CreateEntityActionDlg(Guid source);

        /// <summary>
        /// Creates a new dialog box instance to add or edit entities.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="uniqueId">The unique id.</param>
        /// <returns>Dialog box instance.</returns>
        CustomWindow CreateEntityActionDlg(Guid source, int uniqueId);

        /// <summary>
        /// Creates a state machine that will be used to create entities.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <returns>State machine instance.</returns>
        IWizardStateMachine CreateEntityWizard(EntityType entityType);

        /// <summary>
        /// Creates a state machine that will be used to create entities.
        /// </summary>
        /// <param name="roleSubType">Subtype of the type of role to create</param>
        /// <returns>State machine instance.</returns>
        IWizardStateMachine CreateRoleWizard(Guid roleSubType);

        /// <summary>
        /// Display the config page containing the entity.
        /// </summary>
        /// <param name="entity">Entity guid.</param>
        /// <returns><c>true</c> if config opens without error, false otherwise.</returns>
        bool DisplayEntity(Guid entity);

        void DisplayPage(TaskCustomItem customItem);

        /// <summary>
        /// Validates the control from its associated state machine.
        /// </summary>
        /// <returns>
        /// true if the stat machine AND the workspace are valid, false otherwise.
        /// </returns>
        bool? EndModifications();

        /// <summary>
        /// Gets the task items monitor facade.
        /// </summary>
        /// <returns>facade object</returns>
        TaskItemsMonitorUserFacade GetTaskItemsMonitorFacade();

        /// <summary>
        /// Reloads the entity.
        /// This method is being used as part
        /// of the DetectChanges procedure.
        /// The configuration manager has a list
        /// of entities that were added/removed/kept...
        /// If the number of removed or added is > 0,  that it means the page must be reloaded.
        /// </summary>
        void ReloadEntity();

        /// <summary>
        /// Registers the config page with the service.
        /// </summary>
        /// <param name="configPage">The custom config page to register.</param>
        void RegisterConfigPage(ICustomConfigPage configPage);

        /// <summary>
        /// Registers a configuration control.
        /// </summary>
        /// <param name="entityType">The type of the entity to find the tab type from.</param>
        /// <param name="configurationControl">The configuration control.</param>
        void RegisterConfigurationControl(EntityType entityType, Type configurationControl);

        /// <summary>
        /// Registers the copy config provider.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        /// <param name="provider">The provider.</param>
        void RegisterCopyConfigProvider(EntityType entityType, Type provider);

        void UnregisterCopyConfigProvider(Type provider);

        /// <summary>
        /// Registers a drill down.
        /// </summary>
        /// <param name="entityType">The type of the entity drill down to register for.</param>
        /// <param name="drillDown">Drill down.</param>
        void RegisterEntityDrillDown(EntityType entityType, Type drillDown);

        void RegisterEntityWizard(EntityType entityType, Type wizard);

        void RegisterConfigurationPage(Type type);

        void UnregisterConfigurationPage(Type type);

        /// <summary>
        /// Cancels the changes.
        /// </summary>
        void Rollback();

        /// <summary>
        /// Shows the status dialog for database actions.
        /// </summary>
        void ShowDatabaseActionStatusDialog();

        /// <summary>
        /// Shows the privileges troubleshooter.
        /// </summary>
        /// <param name="entities">The entities.</param>
        void ShowPrivilegesTroubleshooter(IList<Guid> entities);

        /// <summary>
        /// Removes a custom config page from the config service registry.
        /// </summary>
        /// <param name="configPage">The config page to remove.</param>
        void UnregisterConfigPage(ICustomConfigPage configPage);

        /// <summary>
        /// Unregisters the configuration control.
        /// </summary>
        /// <param name="configurationControlType">Type of the configuration control.</param>
        void UnregisterConfigurationControl(Type configurationControlType);

        void RegisterConfigurationSubPage(Type pageType, params EntityType[] entityTypes);

        void RegisterConfigurationSubPage(TaskCustomItem customItem, params Type[] pageTypes);

        void UnregisterConfigurationSubPage(Type pageType);

        /// <summary>
        /// Unregisters a drill down.
        /// </summary>
        /// <param name="drillDownType">Type of the drill down.</param>
        void UnregisterDrillDown(Type drillDownType);

        void UnregisterWizard(Type wizardType);

        IList<IConfigurationTabPage> GetPages(Guid entityId);

        IList<IConfigurationTabPage> GetPages(TaskCustomItem customItem);

        Guid GetDefaultPage(Enum value);

        void SetDefaultPage(Enum value, Guid id);

        void AddRef(IList<IConfigurationTabPage> pages);
        void Release(IList<IConfigurationTabPage> pages);

        void SubscribePage(IConfigurationTabPage page);

        void UnsubscribePage(IConfigurationTabPage page);

        #endregion Public Methods
    }
}
