/*
 * Turns a boolean, given directly or read from a named column of a DataRowView, into a small image
 * for WPF bindings. The column name comes from the binding parameter or, failing that, the
 * constructor. A true value maps to the Ok image. A false value maps to the Invalid image only
 * when ShowFalseImage is set. Every case without a usable boolean yields null, so nothing is
 * shown.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Synergis.Windows.Data.Search
{
    [ValueConversion(typeof(DataRowView), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public class BooleanToImageConverter : IValueConverter
    {
        private const SmallImage TrueImage = SmallImage.Ok;
        private const SmallImage FalseImage = SmallImage.Invalid;
        private readonly string m_fieldName;

        public bool ShowFalseImage { get; set; }

        public BooleanToImageConverter()
        {
            ShowFalseImage = false;
        }

        public BooleanToImageConverter(string fieldName)
        {
            m_fieldName = fieldName;
        }

        public object Convert(object value, Type typeTarget, object objParam, CultureInfo objCulture)
        {
            bool? enabled = null;
            if (value is bool)
            {
                enabled = (bool)value;
            }
            else if (value is DataRowView)
            {
                var dataRow = (DataRowView)value;
                // A string converter parameter takes precedence over the name given to the
                // constructor.
                var fieldName = objParam as string ?? m_fieldName;
                if (fieldName == null)
                {
                    return null;
                }
                if (!dataRow.Row.Table.Columns.Contains(fieldName))
                {
                    return null;
                }
                if (dataRow.Row.RowState == System.Data.DataRowState.Detached)
                {
                    return null;
                }
                // A DBNull or other non-boolean value matches neither branch below, so enabled
                // stays null and null is returned.
                object fieldValue = dataRow.Row[fieldName];
                if (fieldValue is bool)
                {
                    enabled = (bool)fieldValue;
                }
                else if (fieldValue != null && fieldValue is CustomFieldValueWrapper)
                {
                    var customFieldValue = (CustomFieldValueWrapper)fieldValue;
                    if (customFieldValue.Value == null)
                    {
                        return null;
                    }
                    // The wrapped value must be a boolean here, or the cast throws.
                    enabled = (bool)customFieldValue.Value;
                }
            }
            // For example, false with ShowFalseImage unset returns null, while false with it set
            // returns the Invalid image.
            if (enabled == null || !enabled.Value && !ShowFalseImage)
            {
                return null;
            }
            return !enabled.Value ? ImageProvider.GetImageSource(FalseImage) : ImageProvider.GetImageSource(TrueImage);
        }

        public object ConvertBack(object objValue, Type typeTarget, object objParam, CultureInfo objCulture)
        {
            // The binding is one-way only.
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
