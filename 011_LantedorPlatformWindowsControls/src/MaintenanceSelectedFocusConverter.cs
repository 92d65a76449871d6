using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The background of a selected item of the focused browser.
    /// </summary>
    public class MaintenanceSelectedFocusConverter : MaintenanceBrushConverter
    {
        protected override Brush StateBrush => SystemColors.HighlightBrush;
    }
}
