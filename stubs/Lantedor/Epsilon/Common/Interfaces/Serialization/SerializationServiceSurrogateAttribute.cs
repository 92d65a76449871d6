// Stand-in for the workspace host's persistence (the host framework is not here): names the page type that a saved
// data type restores.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class SerializationServiceSurrogateAttribute : Attribute
    {
        public SerializationServiceSurrogateAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }
}
