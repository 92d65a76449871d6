/*
 * Builds the entity browser item for custom entities, registered through the EntityBrowserItem
 * attribute for EntityType.CustomEntity. The constructor hands its arguments to BrowserItem, then
 * reads the entity's custom type descriptor and, when that type supports child types, adds
 * BrowserItem.Empty to Children.
 */
using Lantedor.Platform;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    [EntityBrowserItem(EntityType.CustomEntity)]
    public class CustomEntityBrowserItem : BrowserItem
    {
        public CustomEntityBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, (IEntityBrowserPresenter)presenter, entity)
        {
            // Entities that are not IBOCustomEntity get no child entry.
            if (!(Entity is IBOCustomEntity boCustomEntity))
            {
                return;
            }
            CustomEntityTypeDescriptor typeDescriptor = boCustomEntity.TypeDescriptor;
            // A null descriptor, or one whose two supported-child lists both have count zero,
            // leaves Children untouched; a single supported type in either list is enough.
            if ((typeDescriptor != null) && ((typeDescriptor.ChildCustomEntityTypesSupported.Count > 0) || (typeDescriptor.ChildEntityTypesSupported.Count > 0)))
            {
                Children.Add((BrowserItem.Empty));
            }
        }
    }
}
