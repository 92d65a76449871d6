// Stand-in for the framework (the framework assembly is not here): the roles that own an entity, the master role first.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public class EntityOwners
    {
        private readonly Dictionary<Guid, ExternalSystemType> m_owners = new Dictionary<Guid, ExternalSystemType>();

        /// <summary>
        /// The role that masters the entity (Guid.Empty when the directory does).
        /// </summary>
        public Guid MasterRole { get; set; }

        public void Add(Guid role, ExternalSystemType type)
        {
            m_owners[role] = type;
        }

        public bool HasOwnerOfType(ExternalSystemType type)
        {
            return m_owners.ContainsValue(type);
        }

        /// <summary>
        /// How many roles own the entity.
        /// </summary>
        public int Count => m_owners.Count;

        /// <summary>
        /// The roles that own the entity.
        /// </summary>
        public List<Guid> Roles => m_owners.Keys.ToList();

        /// <summary>
        /// The applications (servers) that run the roles owning the entity.
        /// </summary>
        public List<Guid> Applications { get; } = new List<Guid>();

        /// <summary>The type of the master role (the role that owns the entity).</summary>
        public ExternalSystemType MasterRoleType { get; set; }
    }
}
