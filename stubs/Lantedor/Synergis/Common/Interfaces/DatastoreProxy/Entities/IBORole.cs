// Stand-in for the directory client's role entity (the framework assembly is not here): a server role, of a role type.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBORole : IBOEntity
    {
        /// <summary>
        /// The guid of the role's type (see RoleGuids).
        /// </summary>
        Guid RoleType { get; }

        /// <summary>
        /// The XML configuration that only roles of this type have.
        /// </summary>
        string SpecificXml { get; }

        /// <summary>Adds the entities below the role (and, when <paramref name="recursive"/>, theirs) to <paramref name="children"/>.</summary>
        void GetAllChildren(System.Collections.Generic.ICollection<Guid> children, bool recursive);

        /// <summary>
        /// The server the role runs on now.
        /// </summary>
        System.Guid CurrentServer { get; }

        /// <summary>
        /// Whether the role is deactivated.
        /// </summary>
        bool Disabled { get; }

        /// <summary>
        /// The servers the role may run on, by server, with their order of preference.
        /// </summary>
        System.Collections.Generic.IDictionary<Guid, int> RoleServers { get; }

        /// <summary>
        /// Sends an action to the role, which carries it out.
        /// </summary>
        void SendAction(Lantedor.Synergis.Routables.Actions.RoutableAction action);

        /// <summary>
        /// Whether the role is being deleted (set by the client that deletes it).
        /// </summary>
        bool IsBeingDeleted { get; set; }
    }
}
