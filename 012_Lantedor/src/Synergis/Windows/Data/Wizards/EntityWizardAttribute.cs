/*
 * Marks a creation wizard class with the EntityType it creates. The constructor fixes the value,
 * and it stays read-only for code that reads the attribute.
 */
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Wizards
{
    /// <summary>
    /// Attribute for an creation wizard
    /// </summary>
    public sealed class EntityWizardAttribute : Attribute
    {
        /// <summary>
        ///Gets the type of the entity.
        /// </summary>
        /// <value>
        /// The type of the entity.
        /// </value>
        public EntityType EntityType { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityWizardAttribute"/> class.
        /// </summary>
        /// <param name="entityType">Type of the entity.</param>
        public EntityWizardAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }
    }
}
