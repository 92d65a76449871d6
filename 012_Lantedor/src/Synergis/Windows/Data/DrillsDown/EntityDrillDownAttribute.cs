namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// A custom attribute representing the custom drill down panel.
    /// </summary>
    public sealed class EntityDrillDownAttribute : Attribute
    {
        #region Properties

        /// <summary>
        /// Gets or sets the list of supported entity type for this panel.
        /// </summary>
        public IList<EntityType> EntityTypes { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="EntityDrillDownAttribute"/>.
        /// </summary>
        /// <param name="entityTypes">The list of supported entity type for this panel.</param>
        public EntityDrillDownAttribute(params EntityType[] entityTypes)
        {
            EntityTypes = entityTypes;
        }

        #endregion Constructors
    }
}
