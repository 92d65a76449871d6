/*
 * Turns a diagnostic-running flag into a mouse cursor for a binding: true gives the wait cursor
 * and everything else gives the arrow. Only the forward conversion is implemented.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Diagnostics
{
    /// <summary>
    /// Convert a diagnostic running state into a <see cref="System.Windows.Input.Cursor"/>
    /// </summary>
    [ValueConversion(typeof(Synergis.Common.Enumerations.Result), typeof(System.Windows.Input.Cursor))]
    internal sealed class IsRunningDiagnosticToCursorConverter : IValueConverter
    {
        #region IValueConverter

        /// <summary>
        /// <see cref="System.Windows.Data.IValueConverter.Convert"/>
        /// </summary>
        /// <param name="value">The source data being passed to the target.</param>
        /// <param name="targetType">The <see cref="Type"/> of data expected by the target dependency property.</param>
        /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
        /// <param name="culture">The culture of the conversion.</param>
        /// <returns>The value to be passed to the target dependency property.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Input.Cursor cursor;
            // Only a boxed bool is read; null or any other type falls to the arrow cursor. For
            // example, true gives Cursors.Wait and false gives Cursors.Arrow.
            if (value is bool)
            {
                cursor = System.Windows.Input.Cursors.Arrow;

                var isRunning = (bool)value;
                if (isRunning)
                    cursor = System.Windows.Input.Cursors.Wait;
            }
            else
            {
                cursor = System.Windows.Input.Cursors.Arrow;
            }

            return cursor;
        }

        /// <summary>
        /// <see cref="System.Windows.Data.IValueConverter.ConvertBack"/>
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
            // Reverse conversion throws, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }

        #endregion
    }
}
