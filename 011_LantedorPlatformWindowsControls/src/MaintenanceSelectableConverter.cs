using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The background of an item under the mouse that can be selected.
    /// </summary>
    public class MaintenanceSelectableConverter : MaintenanceBrushConverter
    {
        protected override Brush StateBrush => SystemColors.ControlLightBrush;
    }
}
