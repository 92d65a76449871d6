// Stand-in for the WPF toolkit (the framework assembly is not here): picks a date and a time, and closes on its close button.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
namespace Lantedor.Windows.Controls
{
    public class DateTimePicker : ContentControl, IDisposable
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime), typeof(DateTimePicker),
            new FrameworkPropertyMetadata(DateTime.Now, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPropertyValueChanged));

        private readonly DatePicker m_date = new DatePicker();
        private readonly TextBox m_time = new TextBox { MinWidth = 60, Margin = new Thickness(2, 0, 2, 0) };
        private readonly Button m_close = new Button { Content = "x", MinWidth = 20 };
        private bool m_isUpdating;

        public DateTimePicker()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_date);
            panel.Children.Add(m_time);
            panel.Children.Add(m_close);
            Content = panel;
            m_date.SelectedDateChanged += OnPartChanged;
            m_time.LostFocus += OnPartChanged;
            m_close.Click += OnCloseClick;
            ShowValue();
        }

        /// <summary>
        /// Raised when the user closes the picker with its close button.
        /// </summary>
        public event EventHandler CloseClicked;

        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the latest date the user may pick.
        /// </summary>
        public DateTime MaxDate
        {
            get { return m_date.DisplayDateEnd ?? DateTime.MaxValue; }
            set { m_date.DisplayDateEnd = value; }
        }

        public void Dispose()
        {
            m_date.SelectedDateChanged -= OnPartChanged;
            m_time.LostFocus -= OnPartChanged;
            m_close.Click -= OnCloseClick;
        }

        private static void OnPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimePicker)d).ShowValue();
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            CloseClicked?.Invoke(this, EventArgs.Empty);
        }

        private void OnPartChanged(object sender, RoutedEventArgs e)
        {
            if (m_isUpdating)
            {
                return;
            }
            DateTime date = m_date.SelectedDate ?? Value.Date;
            TimeSpan time = TimeSpan.TryParse(m_time.Text, CultureInfo.CurrentCulture, out TimeSpan parsed) ? parsed : Value.TimeOfDay;
            Value = date.Date + time;
        }

        private void ShowValue()
        {
            m_isUpdating = true;
            m_date.SelectedDate = Value.Date;
            m_time.Text = Value.TimeOfDay.ToString(@"hh\:mm\:ss", CultureInfo.CurrentCulture);
            m_isUpdating = false;
        }
    }
}
