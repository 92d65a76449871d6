/*
 * The layer of the shapes of an imported KML layer. While the map host hit tests the layer under a click, the filter
 * remembers the shape found there; PerformHitTest then shows that shape's name and description beside the mouse.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Lantedor.Mapping.Layers;

namespace Lantedor.Platform.Maps.Layers.Visual
{
    public class KmlLayer : MapVisualsLayer
    {
        private IVisualIdentity m_hit;
        private Popup m_popup;

        /// <summary>
        /// Remembers the shape met by a hit test, then lets the test go on.
        /// </summary>
        public HitTestFilterBehavior HitTestFilter(DependencyObject potentialHitTestTarget)
        {
            if (potentialHitTestTarget is IVisualIdentity identity)
            {
                m_hit = identity;
            }
            return HitTestFilterBehavior.Continue;
        }

        /// <summary>
        /// Shows the name and description of the shape the last hit test met, if any.
        /// </summary>
        public void PerformHitTest()
        {
            if (m_popup != null)
            {
                m_popup.IsOpen = false;
            }
            if (m_hit == null)
            {
                return;
            }
            var text = new TextBlock { Text = m_hit.Name + (string.IsNullOrEmpty(m_hit.Description) ? string.Empty : "\n" + m_hit.Description), Margin = new Thickness(4) };
            m_popup = new Popup
            {
                Child = new Border { Child = text, Background = SystemColors.InfoBrush, BorderBrush = SystemColors.InfoTextBrush, BorderThickness = new Thickness(1) },
                Placement = PlacementMode.Mouse,
                StaysOpen = false,
                IsOpen = true
            };
            m_hit = null;
        }
    }
}
