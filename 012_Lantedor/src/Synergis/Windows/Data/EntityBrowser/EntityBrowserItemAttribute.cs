namespace Lantedor.Synergis.Windows.Data.EntityBrowser
{
    using System;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// This class is used to decorate an external entity page to display in entity list.
    /// </summary>
    public sealed class EntityBrowserItemAttribute : Attribute
    {
        #region Properties

        /// <summary>
        /// Gets the type of the entity represented by the decorated browser item.
        /// </summary>
        public EntityType EntityType { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="EntityBrowserItemAttribute"/>.
        /// </summary>
        /// <param name="entityType">The type of the entity.</param>
        public EntityBrowserItemAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        #endregion Constructors
    }
}
