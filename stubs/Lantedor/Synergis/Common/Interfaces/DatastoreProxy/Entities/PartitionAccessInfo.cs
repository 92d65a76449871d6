// Stand-in for the framework (the framework assembly is not here): what a user may do with a partition, and the user groups that give it.
using System;
using System.Collections.Generic;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class PartitionAccessInfo
    {
        public PartitionAccessInfo(bool hasAccess, bool canEditState, bool hasUnavailableAncestor, IEnumerable<Guid> accessStateFromUserGroups)
        {
            HasAccess = hasAccess;
            CanEditState = canEditState;
            HasUnavailableAncestor = hasUnavailableAncestor;
            AccessStateFromUserGroups = new List<Guid>(accessStateFromUserGroups ?? new Guid[0]);
        }

        /// <summary>
        /// The user groups of the user through which the access is given.
        /// </summary>
        public IList<Guid> AccessStateFromUserGroups { get; }

        public bool CanEditState { get; }

        public bool HasAccess { get; }

        /// <summary>
        /// Whether the access comes from a group that is not available here.
        /// </summary>
        public bool HasUnavailableAncestor { get; }
    }
}
