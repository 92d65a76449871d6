using System;

using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Search
{
    /// <summary>
    /// Defines an attribute to add a search provider to an Entity Manager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class EntitySearchProviderAttribute : Attribute
    {
        /// <summary>
        /// Gets the entity types supported by the search provider.
        /// </summary>
        public IEntityTypeCollection EntityTypes { get; private set; }

        /// <summary>
        /// Initializes an EntitySearchProviderAttribute instance.
        /// </summary>
        /// <param name="entityTypes">The entity types that your Search provider supports.</param>
        /// <remarks>
        /// Entities that are not supported will not have automatic search available.
        /// </remarks>
        public EntitySearchProviderAttribute(params EntityType[] entityTypes)
        {
            EntityTypes = new EntityTypeCollection(entityTypes);
        }
    }
}
