/*
 * Allows a configuration common task only when the selection is non-empty, the action has been
 * initialized, and no selected entity maps to a role the logged-on user cannot configure.
 */
namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Base class for common tasks that can only be invoked by administrators.
    /// </summary>
    [AccessReservedToAdmin(true)]
    public abstract class RestrictedCommonTaskContextualAction : CommonTaskContextualAction
    {
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            // Workspace and Proxy are set by Initialize, so an uninitialized action is refused
            // rather than failing on Proxy.
            if (base.CanExecute(context) && context.SelectedEntities != null
                && context.SelectedEntities.Count > 0
                && Workspace != null && Proxy != null)
            {
                foreach (var entityGuid in context.SelectedEntities)
                {
                    // A federated-directory area maps to its master role for administrators; other
                    // guids pass through, and guids resolving to no role never block.
                    var masterGuid = GetUnderlyingGuid(entityGuid);
                    var role = Proxy.EntityManager.GetEntity<IBORole>(masterGuid);
                    if (role != null && !role.LoggedOnUserHasAccess(EntityAccessLevel.Configure))
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }
    }
}
