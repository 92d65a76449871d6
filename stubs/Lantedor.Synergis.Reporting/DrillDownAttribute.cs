// Stand-in for the reporting framework (the framework assembly is not here): an entity type whose entities a row of the
// report can open, with the depth of the drill-down.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class DrillDownAttribute : Attribute
    {
        public DrillDownAttribute(EntityType entityType)
            : this(entityType, 0)
        {
        }

        public DrillDownAttribute(EntityType entityType, int depth)
        {
            EntityType = entityType;
            Depth = depth;
        }

        public EntityType EntityType { get; }

        public int Depth { get; }
    }
}
