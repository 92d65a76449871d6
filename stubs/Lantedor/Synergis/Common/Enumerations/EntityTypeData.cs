// Stand-in for the SDK's entity type key (the framework assembly is not here): an entity type with its sub-type and, for
// custom entities, its custom type; equal by value.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    public struct EntityTypeData : IEquatable<EntityTypeData>
    {
        /// <summary>
        /// The sub-type that stands for every sub-type.
        /// </summary>
        public const byte AnySubType = 255;

        public static readonly EntityTypeData None = new EntityTypeData(EntityType.None);

        public EntityTypeData(EntityType type)
            : this(type, AnySubType, Guid.Empty)
        {
        }

        public EntityTypeData(EntityType type, Guid customType)
            : this(type, AnySubType, customType)
        {
        }

        public EntityTypeData(EntityType type, byte subType, Guid customType)
        {
            Type = type;
            SubType = subType;
            CustomType = customType;
        }

        public EntityType Type { get; }

        public byte SubType { get; }

        public Guid CustomType { get; }

        public bool Equals(EntityTypeData other)
        {
            return Type == other.Type && SubType == other.SubType && CustomType == other.CustomType;
        }

        public override bool Equals(object obj) => obj is EntityTypeData other && Equals(other);

        public override int GetHashCode() => ((int)Type * 397) ^ SubType ^ CustomType.GetHashCode();

        public static bool operator ==(EntityTypeData left, EntityTypeData right) => left.Equals(right);

        public static bool operator !=(EntityTypeData left, EntityTypeData right) => !left.Equals(right);

        public override string ToString()
        {
            return CustomType != Guid.Empty ? Type + ":" + CustomType : SubType != AnySubType ? Type + "." + SubType : Type.ToString();
        }
    }
}
