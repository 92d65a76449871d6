/*
 * Maintains the tree of networks and the servers assigned to them. A network parent holds
 * sub-networks in HierarchicalChildren and servers in a separate Servers collection. AddChild and
 * RemoveChild pick the collection from the child's interface and check membership first, so a
 * duplicate add or an absent remove reports no change. Permissions are decided here rather than in
 * the base: adding or removing needs Reconfiguration access on the parent for the logged-on user,
 * removing also needs the parent to be a Network, and copying is refused.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.EntityRelations
{
    /// <summary>
    /// For servers and networks
    /// This class contains all logic about servers and networks hierarchical relations.
    /// Do not create an instance of this class directly.
    /// </summary>
    public class NetworkHierarchicalRelation : EntityRelation
    {
        public NetworkHierarchicalRelation(IWorkspace workspace)
            : base(workspace)
        {
            // Both sub-networks and servers are registered as supported child types.
            this.SupportedTypes.Add(EntityType.Network);
            this.SupportedTypes.Add(EntityType.Server);
        }

        /// <inheritdoc />
        public override bool AddChild(IBOEntity parent, IBOEntity child, IBOPartition specificPartition)
        {
            bool result = false;
            IBONetwork network = parent as IBONetwork;

            if (network != null)
            {
                // A child that is neither a network nor a server changes no collection, but it can
                // still be added to the partition below.
                if (child is IBONetwork)
                {
                    if (!network.HierarchicalChildren.Contains(child.EntityGuid))
                    {
                        network.AddSubNetwork(child.EntityGuid);
                        result = true;
                    }
                }
                else if (child is IBOServer)
                {
                    if (!network.Servers.Contains(child.EntityGuid))
                    {
                        network.AddServer(child.EntityGuid);
                        result = true;
                    }
                }

                // The partition result is OR-ed in, so the call reports a change if either the
                // network or the partition changed.
                if (specificPartition != null)
                {
                    result |= specificPartition.AddChild(child.EntityGuid);
                }
            }

            return result;
        }

        /// <inheritdoc />
        public override bool RemoveChild(IBOEntity parent, IBOEntity child, IBOEntity newParent, IBOPartition specificPartition, IBOPartition newSpecificPartition)
        {
            bool result = false;
            IBONetwork network = parent as IBONetwork;

            if (network != null)
            {
                // A move to the same parent (equal EntityGuid) keeps the child's link, so it is
                // not removed only to be added back.
                if (newParent == null || parent.EntityGuid != newParent.EntityGuid)
                {
                    IBONetwork childNetwork = child as IBONetwork;
                    IBOServer childServer = child as IBOServer;

                    // Membership is checked before removing, so a child that is not present
                    // returns false without calling the remove method.
                    if (childNetwork != null)
                    {
                        if (network.HierarchicalChildren.Contains(child.EntityGuid))
                        {
                            network.RemoveSubNetwork(child.EntityGuid);
                            result = true;
                        }
                    }
                    else if (childServer != null)
                    {
                        if (network.Servers.Contains(child.EntityGuid))
                        {
                            network.RemoveServer(child.EntityGuid);
                            result = true;
                        }
                    }
                }

                if (specificPartition != null)
                {
                    // The partition entry is kept when the child moves into the same partition.
                    if (newSpecificPartition == null || specificPartition.EntityGuid != newSpecificPartition.EntityGuid)
                    {
                        result |= specificPartition.RemoveChild(child.EntityGuid);
                    }
                }
            }

            return result;
        }

        /// <inheritdoc />
        public override bool SupportsCopy(IBOEntity parent, IBOEntity child, System.Guid specificParentPartition)
        {
            // You cannot make copies of a server or network
            return false;
        }

        /// <inheritdoc />
        public override bool SupportsAdd(IBOEntity parent, IBOEntity child, IBOEntity sourceParent, out bool insufficientPrivilege)
        {
            // This override always sets insufficientPrivilege to false; a user without
            // Reconfiguration access simply gets false. The base SupportsAdd is not called and the
            // child is not inspected, so any child passes once the access check succeeds.
            insufficientPrivilege = false;
            bool result = false;
            if (parent != null && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Reconfiguration, parent.EntityGuid))
            {
                result = true;
            }

            return result;
        }

        /// <inheritdoc />
        public override bool SupportsRemove(IBOEntity parent, IBOEntity child)
        {
            bool result = false;

            // A null parent or missing Reconfiguration access gives false. With access, only a
            // Network parent allows removal, so a parent of any other type returns false.
            if (parent != null && Proxy.SecurityManager.AreAccessLevelsOnLoggedOnUserSufficient(EntityAccessLevel.Reconfiguration, parent.EntityGuid))
            {
                if (parent.Type == EntityType.Network)
                {
                    result = true;
                }
            }

            return result;
        }
    }
}
