// Stand-in for the SDK's security marking (the framework assembly is not here): a type or value only administrators get.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class AccessReservedToAdminAttribute : Attribute
    {
        public AccessReservedToAdminAttribute()
            : this(true)
        {
        }

        public AccessReservedToAdminAttribute(bool isReserved)
        {
        }

        /// <summary>
        /// Whether the administrators of a partition have the access too.
        /// </summary>
        public bool AccessAllowedToPartitionAdmin { get; set; }
    }
}
