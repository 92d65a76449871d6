// Stand-in for the framework's serialization marking (the framework assembly is not here): a type that older versions
// of the other side do not know, so the version check leaves it out.
using System;

namespace Lantedor.Serialization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class BackwardCompatibilityIgnoreAttribute : Attribute
    {
        public BackwardCompatibilityIgnoreAttribute(bool ignore)
        {
            Ignore = ignore;
        }

        public bool Ignore { get; }
    }
}
