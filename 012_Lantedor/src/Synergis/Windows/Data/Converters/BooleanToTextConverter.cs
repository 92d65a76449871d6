using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts the Boolean value of a field (in a result row, or given as such) to the text printed for it.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public sealed class BooleanToTextConverter : FieldConverter
    {
        /// <summary>
        /// Gets or sets the text of true.
        /// </summary>
        public string TrueText { get; set; } = bool.TrueString;

        /// <summary>
        /// Gets or sets the text of false.
        /// </summary>
        public string FalseText { get; set; } = bool.FalseString;

        public BooleanToTextConverter(string fieldName)
        {
            FieldName = fieldName;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool? result = null;
            object fieldValue = value;
            var row = value as DataRowView;
            if (row != null)
            {
                string fieldName = parameter as string ?? FieldName;
                if (fieldName == null || !row.Row.Table.Columns.Contains(fieldName) || row.Row.RowState == DataRowState.Detached)
                {
                    return null;
                }
                fieldValue = row.Row[fieldName];
            }
            var wrapper = fieldValue as CustomFieldValueWrapper;
            if (wrapper != null)
            {
                fieldValue = wrapper.Value;
            }
            if (fieldValue is bool)
            {
                result = (bool)fieldValue;
            }
            return result == null ? null : (result.Value ? TrueText : FalseText);
        }

        public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            var wrapper = value as CustomFieldValueWrapper;
            object fieldValue = wrapper != null ? wrapper.Value : value;
            if (!(fieldValue is bool))
            {
                return null;
            }
            return settings != null && settings.NoTypeConversion ? fieldValue : ((bool)fieldValue ? TrueText : FalseText);
        }
    }
}
