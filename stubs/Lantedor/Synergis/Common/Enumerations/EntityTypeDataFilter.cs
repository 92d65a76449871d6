// Stand-in for the SDK's entity type filter (the framework assembly is not here): an entity type with the sub-types it
// is narrowed to (none: every sub-type) and, for custom entities, their custom type.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Enumerations
{
    public class EntityTypeDataFilter
    {
        public EntityTypeDataFilter(EntityType type)
            : this(type, Guid.Empty)
        {
        }

        public EntityTypeDataFilter(EntityType type, params byte[] subtypes)
            : this(type, Guid.Empty)
        {
            Subtypes.UnionWith(subtypes);
        }

        public EntityTypeDataFilter(EntityType type, Guid customType)
        {
            Type = type;
            CustomType = customType;
            Subtypes = new HashSet<byte>();
        }

        public EntityType Type { get; }

        public Guid CustomType { get; }

        public HashSet<byte> Subtypes { get; }
    }
}
