using System;

using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Epsilon.ModuleGeneral.ActionHandlers
{
  /// <summary>
  /// This abstract class is will create the basic structure to handle Actions in Security Desk.
  /// </summary>
    public abstract class ActionHandler : IActionHandler
    {
        #region Public Properties

        /// <summary>
        /// The type of action this instance will process.
        /// </summary>
        public abstract ActionType ActionType { get; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the handler.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>
        /// Determines if the current action can be processed. Typically 
        /// this will be determined based on the original ActionType received
        /// by the handler.
        /// </summary>
        /// <param name="action">The action to evaluate.</param>
        /// <returns>True if the current action can be executed; otherwise, false.</returns>
        public virtual bool CanExecute(RoutableAction action)
        {
            return true;
        }

        /// <summary>
        /// Executes the specified action.
        /// </summary>
        /// <param name="action">The action.</param>
        public virtual void Execute(RoutableAction action)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Check if an object is visible.
        /// </summary>
        /// <param name="entityGuid">Unique guid representing a specific entity.</param>
        /// <returns>boolean representing if the entity is visible in Security Desk.</returns>
        protected bool IsEntityVisible(Guid entityGuid)
        {
            if (Workspace != null && Workspace.Proxy != null)
            {
                if (Workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid) == null)
                    return false;
            }
            else
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
