// Stand-in for the WPF toolkit (not available here): picks a colour from a drop-down palette of the standard colours.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register("CurrentColor", typeof(Color), typeof(ColorPicker), new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentColorChanged));

        public ColorPicker()
        {
            ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static).Select(p => (Color)p.GetValue(null)).Distinct().ToList();
            var swatch = new FrameworkElementFactory(typeof(Border));
            swatch.SetValue(Border.WidthProperty, 16.0);
            swatch.SetValue(Border.HeightProperty, 16.0);
            swatch.SetBinding(Border.BackgroundProperty, new System.Windows.Data.Binding { Converter = new ColorToBrushConverter() });
            ItemTemplate = new DataTemplate { VisualTree = swatch };
            SelectedItem = CurrentColor;
        }

        public event EventHandler CurrentColorChanged;

        public Color CurrentColor
        {
            get { return (Color)GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is Color color)
            {
                CurrentColor = color;
            }
        }

        private static void OnCurrentColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker.SelectedItem = e.NewValue;
            picker.CurrentColorChanged?.Invoke(picker, EventArgs.Empty);
        }

        private sealed class ColorToBrushConverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is Color color ? new SolidColorBrush(color) : null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value is SolidColorBrush brush ? brush.Color : default(Color);
            }
        }
    }
}
