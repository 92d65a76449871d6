// Stand-in for the SDK's task marking (the framework assembly is not here): the entity types a sub-task is about.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class SubTaskEntitiesAttribute : Attribute
    {
        public SubTaskEntitiesAttribute(params EntityType[] entityTypes)
        {
            EntityTypes = entityTypes;
        }

        public EntityType[] EntityTypes { get; }
    }
}
