using System;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter for <see cref="TimeSpan"/>
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {
        #region public properties

        /// <summary>
        /// Gets or sets a value indicating whether the string for the <see cref="TimeSpan" /> should include days.
        /// </summary>
        /// <value>
        ///   <c>true</c> if include days; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeDays { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the string for the <see cref="TimeSpan" /> should include hours.
        /// </summary>
        /// <value>
        ///   <c>true</c> if include hours; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeHours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the string for the <see cref="TimeSpan" /> should include minutes.
        /// </summary>
        /// <value>
        ///   <c>true</c> if include minutes; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeMinutes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the string for the <see cref="TimeSpan" /> should include seconds.
        /// </summary>
        /// <value>
        ///   <c>true</c> if include seconds; otherwise, <c>false</c>.
        /// </value>
        public bool IncludeSeconds { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeSpanToStringConverter" /> class.
        /// </summary>
        public TimeSpanToStringConverter()
        {
            IncludeDays = true;
            IncludeHours = true;
            IncludeMinutes = true;
            IncludeSeconds = true;
        }

        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TimeSpan timeSpan;

            if (TimeSpan.TryParse(value?.ToString(), out timeSpan))
                return TLanguage.FormatTimeSpan(timeSpan, IncludeDays, IncludeHours, IncludeMinutes, IncludeSeconds);

            return string.Empty;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }

        #endregion
    }
}
