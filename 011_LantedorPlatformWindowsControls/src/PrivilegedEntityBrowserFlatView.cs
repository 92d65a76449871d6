using Lantedor.Concurrency;
using Lantedor.Platform.Windows.Data;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Common.Interfaces.ReportQuery;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An entity browser flat view that only allows selecting entities for which the current user has a privilege.
    /// </summary>
    public class PrivilegedEntityBrowserFlatView : EntityBrowserFlatView
    {
        /// <summary>
        /// Gets or sets the privilege required to select entities in this view.
        /// </summary>
        public Privilege RequiredEntityPrivilegeForSelection { get; set; } = Privilege.None;

        #region BrowserViewProvider

        /// <summary>
        /// Determines if the specified item is selectable.
        /// </summary>
        /// <param name="item">The item to evaluate.</param>
        /// <returns><c>True</c> if the item can be selected; otherwise, <c>False</c>.</returns>
        public override bool IsSelectable(BrowserItem item)
        {
            if (!base.IsSelectable(item))
            {
                return false;
            }
            else
            {
                return Proxy.SecurityManager.IsPrivilegeGranted(RequiredEntityPrivilegeForSelection, Proxy.CurrentUserGuid,
                    item.Entity.EntityGuid);
            }
        }
        #endregion
    }
}
