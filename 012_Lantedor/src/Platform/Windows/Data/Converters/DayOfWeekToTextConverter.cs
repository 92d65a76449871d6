using System;
using System.Windows.Data;
using System.Globalization;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Data.Converters
    {
    /// <summary>
    /// Associates a day of week as an enum value to a given day of the week as a localized textual values.
    /// </summary>
    public class DayOfWeekToTextConverter : IValueConverter
        {
        #region IValueConverter Members

        /// <summary>
        /// Converts a day of week as a numeric value (represented by DayOfWeek enum) into a localized textual value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
            if (value != null)
                {
                if (value is int || value is DayOfWeek)
                    {
                    switch ((DayOfWeek)value)
                        {
                        case DayOfWeek.Monday:
                            return TLanguage.GetString(2011);
                        case DayOfWeek.Tuesday:
                            return TLanguage.GetString(2012);
                        case DayOfWeek.Wednesday:
                            return TLanguage.GetString(2013);
                        case DayOfWeek.Thursday:
                            return TLanguage.GetString(2014);
                        case DayOfWeek.Friday:
                            return TLanguage.GetString(2015);
                        case DayOfWeek.Saturday:
                            return TLanguage.GetString(2016);
                        case DayOfWeek.Sunday:
                            return TLanguage.GetString(2017);
                        default:
                            break;
                        }
                    }
                }
            return string.Empty;
            }

        /// <summary>
        /// Not in use.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
            throw new NotSupportedException();
            }

        #endregion
        }
    }
