using System;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an Entity Browser view that shows its items in a logical hierarchy, that contains entities from an external system.
    /// </summary>
    public class EntityBrowserLogicalExternalSystemView : EntityBrowserLogicalView
    {
        /// <summary>
        /// Gets or sets the external system administering this eb
        /// </summary>
        public Guid ExternalSystem { get; set; }

        /// <summary>
        /// Gets the entity types subject to ownership validation
        /// </summary>
        public IEntityTypeCollection OwnerValidatedEntityTypes { get; private set; }

        /// <summary>
        /// Create a new instance of the EntityBrowserLogicalExternalSystemView
        /// </summary>
        public EntityBrowserLogicalExternalSystemView()
        {
            OwnerValidatedEntityTypes = new EntityTypeCollection();
        }

        /// <summary>
        /// Determines whether an instance of <see cref="BrowserItem"/> can be inserted in the item source.
        /// </summary>
        /// <param name="entity">The item source for the <see cref="BrowserItem"/>.</param>
        /// <returns>
        ///   <c>true</c> if the insert is successed.
        /// </returns>
        /// <remarks>
        /// The entity type must be contained in <see cref="IEntityBrowserPresenter.EntityTypes"/>.
        /// In a logical view, the entity or any of its parents must be hierarchically accessible from a partition or the system configuration node.
        /// Finally, no <see cref="IBOEntity"/> must exist in the <see cref="Presenter.Items">item collection</see> that has the same value as the <see cref="BrowserItem.Key"/> to insert.
        /// </remarks>
        public override bool CanInsertEntity(IBOEntity entity)
        {
            var canInsert = true;

            if (OwnerValidatedEntityTypes.Contains(entity.Type))
            {
                canInsert = entity.Owners.MasterRole == ExternalSystem;
            }

            return canInsert && base.CanInsertEntity(entity);
        }
    }
}
