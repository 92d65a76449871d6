/*
 * Limits which browser items can be selected or checked to those allowed by a stored privilege.
 * ApplyPrivilegeOnSelectableItems records the privilege and re-evaluates every current item
 * through IsSelectable. IsSelectable checks partitions against the security manager and otherwise
 * defers to the base view.
 */
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Entity Browser Privileged View
    /// </summary>
    public abstract class EntityBrowserPrivilegedView : EntityBrowserHierarchicalView
    {
        /// <summary>
        /// Null until a privilege other than None is applied; while it is null, IsSelectable
        /// returns the base result.
        /// </summary>
        private Privilege? m_privilege;

        /// <summary>
        /// Applies the privilege on the selectable items.
        /// </summary>
        /// <param name="privilege">The privilege.</param>
        public void ApplyPrivilegeOnSelectableItems(Privilege privilege)
        {
            Guard.NotNull(Proxy, "Proxy");

            // Passing None keeps any earlier privilege rather than clearing it, and the items are
            // still re-evaluated.
            if (privilege != Privilege.None)
            {
                m_privilege = privilege;
            }

            if (Presenter != null)
            {
                foreach (BrowserItem item in Items)
                {
                    item.IsSelectable = IsSelectable(item);
                    // An item can be checked exactly when it can be selected.
                    item.IsCheckable = item.IsSelectable;
                }
            }
        }

        /// <summary>
        /// Determine whether the BrowserItem is selectable.
        /// </summary>
        /// <param name="item">The item which should be evaluated.</param>
        public override bool IsSelectable(BrowserItem item)
        {
            if (m_privilege.HasValue)
            {
                var browserItemEntity = Proxy.EntityManager.GetEntity<IBOPartition>(item.Guid);
                if (browserItemEntity != null)
                {
                    // A partition is selectable only if the security manager accepts it for the
                    // stored privilege.
                    return Proxy.SecurityManager.GetAcceptedPartitions(new [] { browserItemEntity.EntityGuid }, m_privilege.GetValueOrDefault()).Count > 0;
                }
                
                // The system configuration item is never selectable while a privilege is set.
                if (item.Type == EntityType.SystemConfiguration)
                {
                    return false;
                }
            }
            return base.IsSelectable(item);
        }
    }
}
