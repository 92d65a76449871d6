/*
 * Converts a double bound value to display text and turns edited text back into a double for WPF
 * bindings. Text is formatted with the current culture, and parsing tries the current culture
 * first and the invariant culture second. The parameter and culture arguments are ignored in both
 * directions, and CultureInfo.CurrentCulture is used instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TemplateSelectors
{
    public class FieldDecimalToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = string.Empty;
            // Any value that is not a boxed double, including null, shows as an empty string.
            if (value is double)
            {
                strValue = System.Convert.ToString(value, CultureInfo.CurrentCulture.NumberFormat);
            }
            return strValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string or empty input skips parsing and pushes 0 back to the source.
            double dblValue = 0;
            var strValue = value as string;
            if (!string.IsNullOrEmpty(strValue))
            {
                bool parsed = double.TryParse(strValue, NumberStyles.AllowLeadingWhite | 
                                                        NumberStyles.AllowTrailingWhite | 
                                                        NumberStyles.AllowLeadingSign | 
                                                        NumberStyles.AllowDecimalPoint | 
                                                        NumberStyles.AllowThousands | 
                                                        NumberStyles.AllowExponent, 
                                    CultureInfo.CurrentCulture.NumberFormat, out dblValue);
                // The current culture is tried first, so it wins whenever both cultures could read
                // the text; the invariant retry only runs when the current culture rejects it.
                if(!parsed)
                    parsed = double.TryParse(strValue, NumberStyles.AllowLeadingWhite |
                                                    NumberStyles.AllowTrailingWhite |
                                                    NumberStyles.AllowLeadingSign |
                                                    NumberStyles.AllowDecimalPoint |
                                                    NumberStyles.AllowThousands |
                                                    NumberStyles.AllowExponent,
                                CultureInfo.InvariantCulture.NumberFormat, out dblValue);
                // Binding.DoNothing leaves the source value unchanged when neither culture can
                // read the text.
                if (!parsed)
                    return Binding.DoNothing;

            }
            return dblValue;
        }
    }
}
