using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Computes the width of the last column of a list view from the width left by the other columns.
    /// </summary>
    public class ColumnWidthConverter : IMultiValueConverter, IValueConverter
    {
        #region Methods

        /// <summary>
        /// Converts value for multi bindings.
        /// </summary>
        /// <param name="values">The values that are converted</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The converter parameter</param>
        /// <param name="culture">The culture</param>
        /// <returns>The converted value</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[1] == null)
            {
                return null;
            }

            ListView lv = values[1] as ListView;
            var gv = lv.View as GridView;

            int defaultValue = 0;
            bool isPercent = false;
            if (parameter != null && !int.TryParse(parameter.ToString(), out defaultValue))
            {
                isPercent = true;
            }

            if (isPercent)
            {
                //The parameter is a percentage instead of a fixed width.
                string parameterString = parameter.ToString();
                Double pw = double.Parse(parameterString.Substring(0, parameterString.Length - 1), CultureInfo.InvariantCulture);

                return lv.ActualWidth * pw / 100;
            }
            else
            {
                // Get total width of all columns but the last
                double totalColumnWidth = 0.0;
                for (int i = 0; i < gv.Columns.Count - 1; i++)
                    totalColumnWidth += gv.Columns[i].ActualWidth;

                double remainingWidth = lv.ActualWidth - totalColumnWidth;

                if (remainingWidth > defaultValue)
                {
                    return remainingWidth;
                }

                return (double)defaultValue;
            }
        }

        /// <summary>
        /// Converts value for one bindings.
        /// </summary>
        /// <param name="value">The value that is converted</param>
        /// <param name="type">The target type</param>
        /// <param name="parameter">The converter parameter</param>
        /// <param name="culture">The culture</param>
        /// <returns>The converted value</returns>
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            ListView lv = value as ListView;
            var gv = lv.View as GridView;

            int defaultValue = 0;
            bool isPercent = false;
            if (parameter != null && !int.TryParse(parameter.ToString(), out defaultValue))
            {
                isPercent = true;
            }

            if (isPercent)
            {
                //The parameter is a percentage instead of a fixed width.
                string parameterString = parameter.ToString();
                Double pw = double.Parse(parameterString.Substring(0, parameterString.Length - 1), CultureInfo.InvariantCulture);

                return lv.ActualWidth * pw / 100;
            }
            else
            {
                // Get total width of all columns but the last
                double totalColumnWidth = 0.0;
                for (int i = 0; i < gv.Columns.Count - 1; i++)
                    totalColumnWidth += gv.Columns[i].ActualWidth;

                double remainingWidth = lv.ActualWidth - totalColumnWidth;

                if (remainingWidth > defaultValue)
                {
                    return remainingWidth;
                }

                return (double)defaultValue;
            }
        }

        /// <summary>
        /// Converts value for one bindings.
        /// </summary>
        /// <param name="o">The value that is converted</param>
        /// <param name="type">The target type</param>
        /// <param name="parameter">The converter parameter</param>
        /// <param name="culture">The culture</param>
        /// <returns>The converted value</returns>
        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts back value.
        /// </summary>
        /// <param name="value">The value that is converted</param>
        /// <param name="targetTypes">The target types</param>
        /// <param name="parameter">The converter parameter</param>
        /// <param name="culture">The culture</param>
        /// <returns>The converted value</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
