using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// The converter for the event filter visibility converter.
    /// </summary>
    public sealed class EventSearchInputTypeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// The method to convert the value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The type of the target property, as a type reference (System.Type for Microsoft .NET, a TypeName helper struct for Visual C++ component extensions (C++/CX)).</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Returns a converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is EventSearchInputType valueAsEventSearchInputType &&
                parameter is EventSearchInputType parameterAsEventSearchInputType)
            {
                return valueAsEventSearchInputType == parameterAsEventSearchInputType
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">Not used.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>Never returns.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
