/*
 * Converts a DateTime expiration to a Label Style for binding. A fresh Label supplies the default
 * style and resolves the "yellowLabel" or "redLabel" resource, chosen by how many days remain
 * before the date, measured against the current UTC time.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.License
{
    /// <summary>
    /// Translate a DateTime to a color.
    /// </summary>
    public class ExpirationDateToColorConverter : IValueConverter
    {
        /// <summary>
        /// Days-left threshold below which the yellow style applies; it is 7 unless changed.
        /// </summary>
        public int AboutToExpire { get; set; }

        public ExpirationDateToColorConverter()
        {
            AboutToExpire = 7;
        }

       
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var labelToStyle = new System.Windows.Controls.Label();
            // Default style
            var style = labelToStyle.Style; 

           
            if (value is DateTime)
            {
                var dt = (DateTime)value;
                var diff = (dt - DateTime.UtcNow);
                if (diff.TotalDays < AboutToExpire)
                {
                    style = (Style)labelToStyle.FindResource("yellowLabel");
                }

                // Checked after the yellow test so that a past date ends red: -2 days passes both
                // tests and gives red, while 3 days gives yellow.
                if (diff.TotalDays < 0)
                {
                    style = (Style)labelToStyle.FindResource("redLabel");
                }
            }

            return style;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
