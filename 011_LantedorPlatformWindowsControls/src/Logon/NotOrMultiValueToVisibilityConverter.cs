using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls.Logon
{
    /// <summary>
    ///Convert collection of values using OR operator. If no value is a boolean, return Visible.
    /// </summary>
    internal sealed class NotOrMultiValueToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returned value if at least one value is true.
        /// </summary>
        public Visibility NotVisibleState { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public NotOrMultiValueToVisibilityConverter()
        {
            // Collapsed by default, so a hidden element takes no layout space unless the setter
            // picks otherwise.
            NotVisibleState = Visibility.Collapsed;
        }

        /// <summary>
        /// Convert to visibility
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Flags are combined with OR, so a single true among several inputs is enough to hide
            // the element.
            bool bIsNotVisible = false;
            bool bHasAnyValue = false;

            foreach(var value in values)
            {
                // Non-bool entries, such as unset binding values, are skipped rather than treated
                // as false.
                if(value is bool)
                {
                    bIsNotVisible |= (bool)value;
                    bHasAnyValue = true;
                }
            }

            // An empty array or one with no bool at all stays visible, the same result as all
            // flags false.
            if (!bHasAnyValue)
            {
                return Visibility.Visible;
            }

            // NotVisibleState defaults to Collapsed but can be set to Hidden to keep the element's
            // layout space.
            return bIsNotVisible ? NotVisibleState : Visibility.Visible;
        }

        /// <summary>
        /// Method not implemented.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
