/*
 * Turns a watermark state, given as the enum or as an int, into its display text. Data bindings
 * and printing both go through ConvertValue, so they produce the same text.
 */
namespace Lantedor.Synergis.Reporting.Converters
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Windows.Data;

    using Lantedor.Platform.Common.Core.Converters;
    using Lantedor.Synergis.Common.Interfaces.AutoVu;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.Fields;

    /// <summary>
    /// Converts a watermark state to its display <see cref="string"/> value.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(string))]
    public sealed class WatermarkConverter : FieldConverter
    {
        #region FieldConverter

        /// <inheritdoc/>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hands off straight to ConvertValue, so a binding gets the same text that printing
            // does.
            return ConvertValue(value, targetType, parameter, culture);
        }

        /// <inheritdoc/>
        protected override object ConvertValue(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed int is cast to WatermarkState before ConvertEnumToText. Any other value,
            // null included, gives null.
            return value is int || value is WatermarkState
                ? ((WatermarkState)value).ConvertEnumToText()
                : null;
        }

        /// <inheritdoc/>
        public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            // The row and settings are not used here, so the printed text depends only on the
            // value.
            return this.ConvertValue(value, typeof(string), null, CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
