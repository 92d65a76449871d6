// Stand-in for the framework's enumeration metadata (the framework assembly is not here): the privilege an access level
// on an entity type needs (on the EntityType member).
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class EntityTypeAccessAttribute : Attribute
    {
        public EntityTypeAccessAttribute(EntityAccessLevel accessLevel, string requiredPrivilege)
        {
            AccessLevel = accessLevel;
            RequiredPrivilege = new Guid(requiredPrivilege);
        }

        public EntityAccessLevel AccessLevel { get; }

        public Guid RequiredPrivilege { get; }
    }
}
