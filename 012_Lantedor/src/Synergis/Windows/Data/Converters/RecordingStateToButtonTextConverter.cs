using System;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Obfuscation = System.Reflection.ObfuscationAttribute;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter that converts recording state to button text
    /// </summary>
    [ValueConversion(typeof(RecordingState), typeof(string))]
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public sealed class RecordingStateToButtonTextConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var converted = TLanguage.GetString(1257);

            if (value is RecordingState)
            {
                switch ((RecordingState)value)
                {
                    case RecordingState.Stopped:
                    case RecordingState.NotAvailableAnymore:
                    case RecordingState.NotRecording:
                        converted = TLanguage.GetString(2473); //START RECORDING
                        break;
                    case RecordingState.Starting:
                    case RecordingState.Recording:
                    case RecordingState.RecordingNoPlayback:
                        converted = TLanguage.GetString(2472); //Stop RECORDING
                        break;
                }
            }
            return converted;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
