/*
 * The view of the entity browser that lists the maps and the map bundles, flat.
 */
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.EntityBrowser
{
    public class EntityBrowserMapView : EntityBrowserFlatView
    {
        public override IEntityTypeCollection DefaultEntityTypes
        {
            get { return new EntityTypeCollection { EntityType.Map, EntityType.MapBundleRuntime }; }
        }
    }
}
