/*
 * Provides the entity browser item for parking zones, registered through the EntityBrowserItem
 * attribute for EntityType.ParkingZone. Construction is left entirely to BrowserItem, and
 * invalidation is extended so that entity changes refresh the icon.
 */
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

using Lantedor.Platform;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    [EntityBrowserItem(EntityType.ParkingZone)]
    public class ParkingZoneBrowserItem : BrowserItem
    {
        public ParkingZoneBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity boArea)
            : base(workspace, (IEntityBrowserPresenter)presenter, boArea)
        {
        }

        protected override void OnInvalidated(ValidFlags flags)
        {
            // The base handling runs first, so the icon refresh comes after it.
            base.OnInvalidated(flags);
            // An invalidation without the Entity flag, or for an entity that is not
            // IBOParkingZone, leaves the icon unchanged.
            if (Entity is IBOParkingZone boParkingZone && flags.HasFlag(ValidFlags.Entity))
            {
                UpdateIcon();
            }
        }
    }
}
