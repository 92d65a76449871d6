/*
 * Maps a diagnostic Result to the brush used to colour its log text: success is green, error red,
 * warning yellow and anything else white. The reverse conversion throws, so it only serves one-way
 * bindings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    /// <summary>
    /// Convert a <see cref="Result"/> value into a foreground <see cref="SolidColorBrush"/>
    /// </summary>
    [ValueConversion(typeof(Result), typeof(SolidColorBrush))]
    internal sealed class ResultToForegroundConverter : IValueConverter
    {
        #region IValueConverter

        /// <summary>
        /// <see cref="IValueConverter.Convert"/>
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the target dependency property.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Starting at Success means null or a value that is not a Result is painted lime
            // green, like a success, instead of failing the binding.
            Result result = Result.Success;
            if (value is Result)
            {
                result = (Result)value;
            }
            // Only the three listed results have colours, and any other Result value leaves the
            // switch and gets white. For example, Result.Warning returns Brushes.Yellow and
            // Result.Error returns Brushes.Red.
            switch (result)
            {
                case Result.Success:
                    return Brushes.LimeGreen;
                case Result.Error:
                    return Brushes.Red;
                case Result.Warning:
                    return Brushes.Yellow;
            }
            return Brushes.White;
        }

        /// <summary>
        /// <see cref="IValueConverter.ConvertBack"/>
        /// </summary>
        /// <param name="value">The target data being passed to the source.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the source dependency property.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the source dependency property.</returns>
        /// <exception cref="NotImplementedException"></exception>
        [SuppressMessage("Microsoft.Usage", "CA2219:DoNotRaiseExceptionsInExceptionClauses")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Not supported, so bindings must be one-way.
            throw new NotImplementedException();
        }

        #endregion
    }
}
