namespace Lantedor.Platform.Windows.Data
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Synergis = Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Common.Controls.Converters;
    using System.Windows.Data;
    
    /// <summary>
    /// Converts the recommended firmware status to a UI readable string
    /// </summary>
    public class RecommendedFirmwareStatusToTextConverter : IValueConverter
    {
        /// <summary>
        /// Turns a firmware status stored as a plain int into display text by reusing the generic
        /// enum-to-text converter.
        /// </summary>
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // Only a boxed int is accepted; null, strings, longs or values already typed as the
            // enum all return an empty string.
            if (!(value is int))
            {
                return String.Empty;
            }

            // A new converter is created for each conversion.
            EnumToTextConverter enumToTextConverter = new EnumToTextConverter();

            try
            {
                // A boxed int unboxes directly to the enum when the enum's underlying type is int;
                // the current culture is used, not the culture passed in.
                return enumToTextConverter.Convert(
                        (Synergis.RecommendedFirmwareStatus)value, typeof(String), null,
                        CultureInfo.CurrentCulture) as string;
            }
            catch (Exception)
            {
                // Any failure in the lookup gives an empty string instead of an exception reaching
                // the binding.
                return String.Empty;
            }
        }
        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            // The converter is one-way; a two-way binding that writes back throws here.
            throw new System.NotImplementedException();
        }
    }
}
