using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Shows what opens a map (the value is a browser item) only for map entities, and only when the browser's
    /// workspace has a map service to open them.
    /// </summary>
    public class IsMapToVisibilityConverter : IValueConverter
    {
        private EntityBrowser m_browser;

        public void Initialize(EntityBrowser browser)
        {
            m_browser = browser;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as BrowserItem;
            bool canOpenMap = item != null && item.Type == EntityType.Map
                && m_browser != null && m_browser.Workspace != null && m_browser.Workspace.Services.Get<IMapService>() != null;
            return canOpenMap ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
