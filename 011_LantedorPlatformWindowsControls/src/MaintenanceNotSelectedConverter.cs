using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The background of an item that is not selected.
    /// </summary>
    public class MaintenanceNotSelectedConverter : MaintenanceBrushConverter
    {
        protected override Brush StateBrush => Brushes.Transparent;
    }
}
