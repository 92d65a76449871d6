/*
 * Returns Visible or VisibilityWhenFalse depending on whether a TimeSpan exceeds
 * ThresholdTimeSpan, with Inverted flipping the test.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class TimeSpanGreaterThanToVisibilityConverter : IValueConverter
    {
        #region Public properties

        public TimeSpan ThresholdTimeSpan { get; set; }

        public bool Inverted { get; set; }

        /// <summary>
        /// Lets the false case use Hidden instead of Collapsed, so the element keeps its layout
        /// space.
        /// </summary>
        public Visibility VisibilityWhenFalse { get; set; }
        #endregion

        public TimeSpanGreaterThanToVisibilityConverter()
        {
            ThresholdTimeSpan = TimeSpan.Zero;
            Inverted = false;
            VisibilityWhenFalse = Visibility.Collapsed;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpan)
            {
                // The > operator binds tighter than ^, so the test is (value > threshold) XOR
                // Inverted. With the default zero threshold, 5 seconds gives Visible, zero gives
                // VisibilityWhenFalse, and Inverted swaps the two.
                return (TimeSpan)value > ThresholdTimeSpan ^ Inverted ? Visibility.Visible : VisibilityWhenFalse;
            }
            // A value that is not a TimeSpan, including null, returns an empty string instead of a
            // Visibility.
            return string.Empty;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("TimeSpanGreaterThanToVisibilityConverter does not support convert back operation");
        }
    }
}
