/*
 * Context menu entry of the map host that lets the user pick the layers shown.
 */
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    internal sealed class SelectLayersMenuItem : MenuItem
    {
        private const int SelectLayersText = 12331;

        private readonly MapHost m_mapHost;

        public SelectLayersMenuItem(MapHost mapHost)
        {
            m_mapHost = mapHost;
            Header = TLanguage.GetString(SelectLayersText);
        }

        protected override void OnClick()
        {
            base.OnClick();
            m_mapHost.ShowSelectLayersDialog();
        }
    }
}
