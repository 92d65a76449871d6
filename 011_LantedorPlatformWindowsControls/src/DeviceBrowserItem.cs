using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The entity item for devices.
    /// </summary>
    [EntityBrowserItem(EntityType.Device)]
    public class DeviceBrowserItem : BrowserItem
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="entity">The entity data.</param>
        public DeviceBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) : base(workspace, presenter, entity as IBODevice)
        {
        }
        #endregion
    }
}
