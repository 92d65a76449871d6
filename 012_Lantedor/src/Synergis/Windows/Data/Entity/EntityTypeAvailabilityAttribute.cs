/*
 * An attribute that carries one EntityType value, set once by its constructor and read back
 * through a property whose setter is private.
 */
namespace Lantedor.Synergis.Windows.Data.Entity
{
    using System;

    using Lantedor.Synergis.Common.Enumerations;

    public sealed class EntityTypeAvailabilityAttribute : Attribute
    {
        #region Constructors

        public EntityTypeAvailabilityAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        #endregion Constructors

        #region Properties

        public EntityType EntityType { get; private set; }

        #endregion Properties
    }
}
