/*
 * Context menu entry of the map host that creates an incident at the clicked place of the map.
 */
using System.Windows.Controls;
using Lantedor.Geometry;
using Lantedor.Platform.Windows.Controls.Incidents;
using Lantedor.Sentinel.Resources;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    /// <summary>
    /// Each click builds a new incident dialog, so nothing entered in an earlier one carries over
    /// to the next.
    /// </summary>
    internal sealed class CreateIncidentMenuItem : MenuItem
    {
        private const int CreateIncidentText = 12335;

        private readonly IWorkspace m_workspace;
        /// <summary>
        /// The map place given when the menu entry is built; every click of this entry opens the
        /// dialog at this same place.
        /// </summary>
        private readonly Coordinate m_location;

        public CreateIncidentMenuItem(IWorkspace workspace, Coordinate location)
        {
            m_workspace = workspace;
            m_location = location;
            Header = TLanguage.GetString(CreateIncidentText);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // The dialog gets the workspace first, then the stored place as its location, and only
            // then is shown.
            var dialog = new CreateIncidentDlg();
            dialog.Initialize(m_workspace);
            dialog.Location = m_location;
            dialog.ShowDialog();
        }
    }
}
