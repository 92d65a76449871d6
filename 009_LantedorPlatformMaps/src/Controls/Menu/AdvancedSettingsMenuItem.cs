/*
 * Context menu entry of the map host, in debug mode, that shows the advanced settings of the map engine's server layers.
 */
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    internal sealed class AdvancedSettingsMenuItem : MenuItem
    {
        private const int AdvancedSettingsText = 12333;

        private readonly MapHost m_mapHost;

        public AdvancedSettingsMenuItem(MapHost mapHost)
        {
            m_mapHost = mapHost;
            Header = TLanguage.GetString(AdvancedSettingsText);
        }

        protected override void OnClick()
        {
            base.OnClick();
            m_mapHost.ShowAdvancedSettingsDialog();
        }
    }
}
