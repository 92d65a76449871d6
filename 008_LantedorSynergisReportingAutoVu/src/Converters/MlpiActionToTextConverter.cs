namespace Lantedor.Synergis.Reporting.AutoVu.Converters
{
    using System;
    using System.Globalization;
    using Lantedor.Platform.Common.Core.Converters;
    using Lantedor.Synergis.Windows.Data.Converters;

    /// <summary>
    /// Shows what became of a vehicle between two inventories (a table column of the enumeration holds its number).
    /// </summary>
    public sealed class MlpiActionToTextConverter : FieldConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is MlpiAction || value is int ? ((MlpiAction)value).ConvertEnumToText() : string.Empty;
        }
    }
}
