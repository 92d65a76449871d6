// Stand-in for the map engine SDK (not available here): marks a map engine class with the kind of engine it is and
// the id of the map provider it serves.
using System;

namespace Lantedor.Mapping.Interface
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class MappingTypeAttribute : Attribute
    {
        public MappingTypeAttribute(MappingType type, string id)
        {
            Type = type;
            Id = new Guid(id);
        }

        public MappingType Type { get; }

        public Guid Id { get; }
    }
}
