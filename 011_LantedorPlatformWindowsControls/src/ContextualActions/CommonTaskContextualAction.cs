namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.Application;

    /// <summary>
    /// Base class for common tasks.
    /// </summary>
    [SupportedApplicationType(ApplicationType.AccessManager)]
    public abstract class CommonTaskContextualAction : ContextualAction
    {
        #region Properties

        /// <summary>
        /// Gets the contexts this contextual action supports
        /// </summary>
        /// <value>The supported contexts.</value>
        public override IList<Guid> SupportedContexts
        {
            get
            {
                return new List<Guid>() { ContextualActionContextGuids.Configuration };
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        public abstract bool Execute(IConfigurationContextualActionContext context);

        /// <summary>
        /// Determines whether this contextual action can be executed for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public virtual bool CanExecute(IConfigurationContextualActionContext context)
        {
            return true;
        }

        /// <summary>
        /// Determines whether this contextual action can be executed for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public sealed override bool CanExecute(IContextualActionContext context)
        {
            var casted = context as IConfigurationContextualActionContext;
            if (casted != null)
            {
                try
                {
                    return CanExecute(casted);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Executes this contextual action for the given context.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public sealed override bool Execute(IContextualActionContext context)
        {
            var casted = context as IConfigurationContextualActionContext;
            return casted != null && Execute(casted);
        }

        /// <summary>
        /// Returns the entity type of the first entity in the context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The entity type if it is found, or EntityType.Null (0) otherwise.</returns>
        protected EntityType GetEntityType(IConfigurationContextualActionContext context)
        {
            var type = EntityType.Null;
            if (context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(context.SelectedEntities[0]);
                if (entity != null)
                {
                    type = entity.Type;
                }
            }
            return type;
        }

        /// <summary>
        /// Finds the underlying guid of an entity given its guid
        /// </summary>
        /// <param name="guid">The entity for which to find the underlying guid.</param>
        /// <returns>
        /// The primary guid of an entity, or itself if no link exists
        /// </returns>
        protected Guid GetUnderlyingGuid(Guid guid)
        {
            if (Proxy.IsAdministrator)
            {
                var area = Proxy.EntityManager.GetEntity<IBOArea>(guid);

                if (area != null && area.IsFederatedDirectory)
                {
                    // Check if a parent is also a federated directory - if so, return Guid.Empty
                    foreach (var parentGuid in area.HierarchicalParents)
                    {
                        var parentArea = Proxy.EntityManager.GetEntity<IBOArea>(parentGuid);
                        if (parentArea != null && parentArea.IsFederatedDirectory)
                        {
                            return Guid.Empty;
                        }
                    }

                    return area.Owners.MasterRole;
                }
            }

            return guid;
        }
        #endregion
    }
}
