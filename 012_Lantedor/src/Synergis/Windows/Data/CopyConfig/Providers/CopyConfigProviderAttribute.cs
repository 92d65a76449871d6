using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.CopyConfig.Providers
{
    /// <summary>
    /// Marks a copy-configuration provider with the entity types it copies the configuration of.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class CopyConfigProviderAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyConfigProviderAttribute"/> class.
        /// </summary>
        public CopyConfigProviderAttribute(params EntityType[] entityTypes)
        {
            EntityTypes = entityTypes ?? new EntityType[0];
        }

        /// <summary>
        /// Gets the entity types the provider copies the configuration of.
        /// </summary>
        public EntityType[] EntityTypes { get; }
    }
}
