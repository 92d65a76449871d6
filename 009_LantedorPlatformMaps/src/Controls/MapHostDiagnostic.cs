/*
 * The diagnostic panel of the map host (Ctrl+Shift+A): the map shown, its engine, zoom level and view area, and the
 * views and layers of the host.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Mapping.Interface.Layers;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Platform.Maps.Controls
{
    public class MapHostDiagnostic : Border
    {
        /// <summary>
        /// The panel's only child; Initialize replaces its whole text on each call.
        /// </summary>
        private readonly TextBlock m_text = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(6) };

        public MapHostDiagnostic()
        {
            // An alpha of 0xC0 (192 of 255) gives a black backing that is about three quarters
            // opaque behind the white text.
            Background = new SolidColorBrush(Color.FromArgb(0xC0, 0, 0, 0));
            HorizontalAlignment = HorizontalAlignment.Right;
            VerticalAlignment = VerticalAlignment.Top;
            Child = m_text;
        }

        /// <summary>
        /// Builds a one-time snapshot of the host's state. The panel does not refresh itself, so
        /// call this again to update it.
        /// </summary>
        public void Initialize(IWorkspace workspace, MapHost host)
        {
            var map = host.GetMap();
            var engine = host.MapEngine;
            var text = new StringBuilder();
            text.AppendLine("Map: " + (map == null ? "(none)" : map.Name + " (" + map.EntityGuid + ")"));
            text.AppendLine("Engine: " + (engine == null ? "(none)" : engine.GetType().Name));
            if (engine != null)
            {
                // The current zoom is shown with at most two decimals, so 3.456 becomes "3.46" and
                // 4 becomes "4".
                text.AppendLine("Zoom level: " + engine.GetZoomLevel().ToString("0.##", CultureInfo.InvariantCulture) + " / " + engine.GetMaxZoomLevel().ToString(CultureInfo.InvariantCulture));
                var area = engine.GetViewArea(false);
                text.AppendLine("View area: " + area.TopLeft + " - " + area.BottomRight);
            }
            var views = host.GetViews();
            // Gives the total view count and the number that are Visible, for example "Views: 3 (2
            // shown)".
            text.AppendLine("Views: " + views.Count + " (" + views.Count(v => v.Visibility == Visibility.Visible) + " shown)");
            if (host.LayerManager != null)
            {
                foreach (IMapLayer layer in host.LayerManager.Layers)
                {
                    // The layer's Id stands in when DisplayName is null. Both Hidden and Collapsed
                    // layers get the "(hidden)" suffix.
                    text.AppendLine("Layer " + (layer.DisplayName ?? layer.Id.ToString()) + ": " + layer.Children.Count + (layer.Visibility == Visibility.Visible ? string.Empty : " (hidden)"));
                }
            }
            // A null anywhere in this chain leaves the user name empty. Append adds no trailing
            // newline to the last line.
            text.Append("User: " + (workspace?.Proxy?.EntityManager?.CurrentUser?.Name ?? string.Empty));
            m_text.Text = text.ToString();
        }
    }
}
