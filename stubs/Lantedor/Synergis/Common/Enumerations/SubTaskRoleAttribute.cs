// Stand-in for the SDK's task marking (the framework assembly is not here): a sub-task about roles of some types (and
// the entity types the roles own).
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SubTaskRoleAttribute : SubTaskEntitiesAttribute
    {
        public SubTaskRoleAttribute(ExternalSystemType[] roleTypes, params EntityType[] entityTypes)
            : base(entityTypes)
        {
            RoleTypes = roleTypes ?? new ExternalSystemType[0];
        }

        public ExternalSystemType[] RoleTypes { get; }
    }
}
