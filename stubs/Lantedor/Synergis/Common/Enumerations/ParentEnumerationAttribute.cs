// Stand-in for the SDK's enumeration metadata (the framework assembly is not here): names the value of another enumeration
// that an enumeration value is shown below.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ParentEnumerationAttribute : Attribute
    {
        public ParentEnumerationAttribute(Type type, int id)
        {
            Type = type;
            Id = id;
        }

        /// <summary>
        /// The enumeration of the parent value.
        /// </summary>
        public Type Type { get; }

        /// <summary>
        /// The parent value, as a number.
        /// </summary>
        public int Id { get; }
    }
}
