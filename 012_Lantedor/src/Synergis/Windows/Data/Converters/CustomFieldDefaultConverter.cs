using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;

using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Serves to convert a custom field value (actually boxed into a CustomFieldValueWrapper) into a true string.
    /// </summary>
    [ValueConversion(typeof(CustomFieldValueWrapper), typeof(string))]
    public sealed class CustomFieldDefaultConverter : FieldConverter
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value);
        }

        /// <summary>
        /// Converts the value for printing.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="row">The row.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            return Convert(value);
        }

        private static object Convert(object value)
        {
            if (value is CustomFieldValueWrapper)
            {
                CustomFieldValueWrapper square = (CustomFieldValueWrapper)value;
                return square.Value;
            }

            if (value is string && !string.IsNullOrEmpty(value.ToString()))
            {
                return value.ToString();
            }

            return null;
        }
    }
}
