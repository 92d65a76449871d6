/*
 * Context menu entry of a map page, when the workspace has several monitors, that moves the page to the next monitor.
 */
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    internal sealed class MultiMonitorMenuItem : MenuItem
    {
        private const int MoveToNextMonitorText = 12334;

        private readonly IMapPage m_mapPage;

        public MultiMonitorMenuItem(IMapPage mapPage)
        {
            m_mapPage = mapPage;
            Header = TLanguage.GetString(MoveToNextMonitorText);
        }

        protected override void OnClick()
        {
            base.OnClick();
            m_mapPage.MoveToNextMonitor();
        }
    }
}
