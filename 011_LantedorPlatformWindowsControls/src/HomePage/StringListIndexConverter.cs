namespace Lantedor.Platform.Windows.Controls.HomePage
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Data;

    /// <summary>
    /// Value converter that converts a list of strings to a string, where the index of the element to convert is specified as the parameter.
    /// </summary>
    [ValueConversion(typeof(List<string>), typeof(string))]
    internal sealed class StringListIndexConverter : IValueConverter
    {
        /// <summary>
        /// Converts the specified element.
        /// </summary>
        /// <param name="value">The element to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The index of the element to convert.</param>
        /// <param name="culture">Optional culture information for the conversion.</param>
        /// <returns>Converted object.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var list = value as List<string>;
            if (list != null)
            {
                if (parameter is int)
                {
                    int index = (int)parameter;
                    if (list.Count > index && index >= 0)
                    {
                        return list[index];
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <param name="value">The element to convert back.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The index of the element to convert back.</param>
        /// <param name="culture">Optional culture information for the conversion.</param>
        /// <returns></returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //This method is not supported because the Converter is currently only used for one-way data binding.
            throw new NotSupportedException();
        }
    }
}
