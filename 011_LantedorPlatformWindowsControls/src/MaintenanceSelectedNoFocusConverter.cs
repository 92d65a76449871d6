using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The background of a selected item of a browser without the focus.
    /// </summary>
    public class MaintenanceSelectedNoFocusConverter : MaintenanceBrushConverter
    {
        protected override Brush StateBrush => SystemColors.InactiveSelectionHighlightBrush;
    }
}
