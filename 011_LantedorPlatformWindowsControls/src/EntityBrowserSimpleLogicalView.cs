using System.Collections.Generic;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Represents an Entity Browser view that shows its items in a basic logical view, according to their entity types.
    /// </summary>
    public class EntityBrowserSimpleLogicalView : EntityBrowserLogicalView
    {
        /// <summary>
        /// Gets the default Entity Types for the <see cref="EntityBrowserSimpleLogicalView"/>.
        /// </summary>
        /// <value>
        /// An <see cref="IEntityTypeCollection"/> of the Entity Types to populate the view by default.
        /// </value>
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get
            {
                var entityTypes = new EntityTypeCollection();
                entityTypes.Add(EntityType.SystemConfiguration);
                entityTypes.Add(EntityType.Area);
                entityTypes.Add(EntityType.Camera);
                return entityTypes;
            }
        }

        /// <summary>
        /// Expands the specified entity type into the subtypes handled by the browser view.
        /// </summary>
        /// <param name="entityTypes">The <see cref="IEntityTypeCollection"/> to expand.</param>
        /// <returns>An expanded <see cref="IEntityTypeCollection"/> that contains the entity subtypes that are handled by the browser view.</returns>
        public override IEntityTypeCollection ExpandEntityTypes(IEntityTypeCollection entityTypes)
        {
            var collection = base.ExpandEntityTypes(entityTypes);
            collection.AddRange(new EntityTypeCollection
            {
                EntityType.SystemConfiguration,
                EntityType.Area
            });

            return collection;
        }

        /// <summary>
        /// Creates the root item for the view.
        /// </summary>
        protected override List<BrowserItem> CreateRootItems()
        {
            // The root is always the System Configuration
            List<BrowserItem> result = new List<BrowserItem>();
            if (Proxy.EntityManager.SystemConfiguration != null)
            {
                result.Add(new SystemConfigurationBrowserItem(Workspace, Presenter, Proxy.EntityManager.SystemConfiguration));
            }
            return result;
        }
    }
}
