/*
 * Adds a map context-menu entry that runs the smart-click handler at the clicked position. The
 * constructor captures the map host, the action context holding the click location and map id, and
 * the workspace. OnClick later uses all three: it looks up the map entity and hands the host's
 * views and map engine to SmartClickHandler. Nothing runs unless the workspace offers an
 * IMapObjectBuilderService.
 */
using System.Windows.Controls;

using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.ContextualActions;
using Lantedor.Platform.Maps.Logic.SmartClick;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Images = Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    /// <summary>
    /// Handles the smart click action on the geolocatedsubview in the expanded camera tile
    /// </summary>
    internal sealed class SmartClickMenuItem : MenuItem
    {
        /// <summary>
        /// Holds the location and map id captured when the menu was built. OnClick reads them
        /// later, so the action uses that earlier position rather than the current pointer.
        /// </summary>
        private readonly MapContextualActionContext m_context;
        private readonly IWorkspace m_workspace;
        /// <summary>
        /// Supplies the views and map engine passed to the smart-click handler.
        /// </summary>
        private readonly MapHost m_mapHost;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmartClickMenuItem"/> class.
        /// </summary>
        /// <param name="mapHost">The map host.</param>
        /// <param name="context">The context.</param>
        /// <param name="workspace">The workspace.</param>
        public SmartClickMenuItem(MapHost mapHost, MapContextualActionContext context, IWorkspace workspace)
        {
            // The header text comes from the localized string table, so its wording follows the
            // client language.
            Header = TLanguage.GetString(12126);
            m_context = context;
            m_mapHost = mapHost;
            m_workspace = workspace;
            // The icon
            Image iconElement = ImageProvider.GetImageWPF(Images.SmallImage.ViewHandling);
            object icon = iconElement;
            Icon = iconElement;
            Icon = icon;
        }

        /// <summary>
        /// Called when this menu item is clicked.
        /// </summary>
        protected override void OnClick()
        {
            // The base call raises the Click event and runs any bound command before the
            // smart-click work starts.
            base.OnClick();
            // Only proceed when the map object builder service is available.
            var mapObjectBuilder = ((Lantedor.Workspace.IWorkspace)m_workspace).Services.Get<IMapObjectBuilderService>();
            // When the service is missing, the click has no further effect. Otherwise a position
            // is built from the stored latitude and longitude, and the map entity is fetched by id
            // before the handler runs.
            if (mapObjectBuilder != null)
            {
                // Create the click position
                SmartClickPosition position = new SmartClickPosition(m_context.Location.Latitude, m_context.Location.Longitude);
                // Get the map object
                var map = m_workspace.Proxy.EntityManager.GetEntity<IBOMap>(m_context.MapId);
                // Call the smart click handler 
                SmartClickHandler.OnSmartClick(m_workspace, m_mapHost.GetViews(), position, map, m_mapHost.MapEngine);
            }
        }
    }
}
