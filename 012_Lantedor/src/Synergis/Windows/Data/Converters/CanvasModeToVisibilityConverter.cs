using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Value converter that converts a Lantedor.Synergis.Common.Enumerations.CanvasMode to a Visibility
    /// </summary>
    [ValueConversion(typeof(CanvasMode), typeof(Visibility))]
    public sealed class CanvasModeToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a CanvasMode value to a visibility
        /// </summary>
        /// <param name="value">The Canvas mode to convert</param>
        /// <param name="targetType">The type part of the data binding</param>
        /// <param name="parameter">Parameters</param>
        /// <param name="culture">Culture of the converter</param>
        /// <returns>DependencyProperty.UnsetValue if conversion failed, visible otherwise</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CanvasMode)
            {
                CanvasMode mode = (CanvasMode)value;
                if (parameter != null && parameter.ToString() == "not")
                    return mode == CanvasMode.Edited ? Visibility.Visible : Visibility.Collapsed;

                return mode == CanvasMode.Regular ? Visibility.Collapsed : Visibility.Visible;
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Converts back the value
        /// </summary>
        /// <param name="value">The value to convert back</param>
        /// <param name="targetType">The type part of the data binding</param>
        /// <param name="parameter">Parameters</param>
        /// <param name="culture">Culture of the converter</param>
        /// <returns>Not supported</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
