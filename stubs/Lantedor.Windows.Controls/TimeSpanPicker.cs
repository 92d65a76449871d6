// Stand-in for the WPF toolkit (not available here): a box where the user types a duration (hh:mm:ss); Value follows
// what is typed, and the text follows Value.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class TimeSpanPicker : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(TimeSpan), typeof(TimeSpanPicker),
            new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public TimeSpanPicker()
        {
            Text = TimeSpan.Zero.ToString("c", CultureInfo.InvariantCulture);
        }

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            TimeSpan value;
            if (TimeSpan.TryParse(Text, CultureInfo.InvariantCulture, out value) && value != Value)
            {
                Value = value;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (TimeSpanPicker)d;
            string text = ((TimeSpan)e.NewValue).ToString("c", CultureInfo.InvariantCulture);
            if (picker.Text != text)
            {
                picker.Text = text;
            }
        }
    }
}
