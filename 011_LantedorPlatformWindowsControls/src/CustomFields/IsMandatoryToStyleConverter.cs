/*
 * Maps a bool to an application resource: true gives the "LabelIntroMandatory" resource and false
 * gives "LabelIntro". Any non-bool value gives null. Only one-way conversion is supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Lantedor.Platform.Windows.Controls.CustomFields
{
    public class IsMandatoryToStyleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                string result = ((bool)value) ? "LabelIntroMandatory" : "LabelIntro";
                return Application.Current.Resources[result];
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting a style back to a bool is not supported.
            throw new NotSupportedException();
        }

        #endregion
    }
}
