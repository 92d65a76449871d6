namespace Lantedor.Synergis.Reporting.Converters
{
    using System;
    using System.Globalization;
    using Lantedor.Synergis.Windows.Data.Converters;

    /// <summary>
    /// Shows the date (without the time) of a value of a field.
    /// </summary>
    public sealed class DateToStringConverter : FieldConverter
    {
        public DateToStringConverter(string fieldName)
        {
            FieldName = fieldName;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime date ? date.ToString("d", culture ?? CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
