// Stand-in for the SDK's enumeration metadata (the framework assembly is not here): how an enumeration is shown.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Enum, AllowMultiple = false)]
    public sealed class EnumerationTypeAttribute : Attribute
    {
        /// <summary>
        /// Whether the values are shown as their numbers rather than their names.
        /// </summary>
        public bool IsNumeric { get; set; }
    }
}
