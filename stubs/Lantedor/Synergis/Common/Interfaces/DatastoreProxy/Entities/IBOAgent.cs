// Stand-in for the directory client's entity contract (the framework assembly is not here): the agent of a role on one server.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOAgent : IBOEntity
    {
        /// <summary>
        /// The agent's own XML configuration, whose form depends on the role.
        /// </summary>
        string SpecificConfigXml { get; set; }

        /// <summary>
        /// Binds the agent to the server it runs on.
        /// </summary>
        void SetServer(Guid serverGuid, string endPoint);

        Guid RoleId { get; }
    }
}
