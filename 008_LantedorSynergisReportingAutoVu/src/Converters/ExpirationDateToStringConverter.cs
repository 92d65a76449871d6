namespace Lantedor.Synergis.Reporting.AutoVu.Converters
{
    using System;
    using System.Data;
    using System.Globalization;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Windows.Data.Converters;
    using Lantedor.Synergis.Windows.Data.Fields;

    /// <summary>
    /// Shows the time a protection of a read or hit ends, in the user's time; nothing for a read or hit that is not
    /// protected.
    /// </summary>
    public sealed class ExpirationDateToStringConverter : UtcTimeToStringConverter
    {
        public ExpirationDateToStringConverter(IWorkspace workspace, string fieldName)
            : base(workspace, fieldName)
        {
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object expiration = value is DataRowView view ? view.Row[FieldName] : value is DataRow row ? row[FieldName] : value;
            return expiration is DateTime time && time != DateTime.MinValue ? base.Convert(time, targetType, parameter, culture) : string.Empty;
        }

        public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            return value is DateTime time && time != DateTime.MinValue ? base.ConvertForPrinting(value, row, settings) : string.Empty;
        }
    }
}
