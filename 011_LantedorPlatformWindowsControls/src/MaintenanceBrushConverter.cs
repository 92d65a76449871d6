using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Gives the background of a browser item (the value) in one selection state: an item in maintenance shows the
    /// maintenance brush when nothing else is to be shown, or always with PrioritizeMaintenance.
    /// </summary>
    public abstract class MaintenanceBrushConverter : IValueConverter
    {
        /// <summary>
        /// The brush of an item in maintenance.
        /// </summary>
        public static readonly Brush MaintenanceBrush = CreateFrozenBrush(Color.FromRgb(0xE0, 0x8A, 0x1E));

        /// <summary>
        /// Gets or sets whether the maintenance brush shows over the selection and the item's state.
        /// </summary>
        public bool PrioritizeMaintenance { get; set; }

        /// <summary>
        /// The brush of the selection state, without maintenance.
        /// </summary>
        protected abstract Brush StateBrush { get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as BrowserItem;
            if (item != null && item.IsInMaintenance && (PrioritizeMaintenance || (!item.HasWarnings && !item.IsOffline && StateBrush == Brushes.Transparent)))
            {
                return MaintenanceBrush;
            }
            return StateBrush;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        protected static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
