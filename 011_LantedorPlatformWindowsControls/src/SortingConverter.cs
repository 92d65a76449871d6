using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Binds a check mark (a "sort by" menu item) to the browser's sorting: checked when the sorting is the one given as
    /// parameter; checking the item sets that sorting, unchecking it changes nothing.
    /// </summary>
    [ValueConversion(typeof(EntityBrowserSorting), typeof(bool))]
    public class SortingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is EntityBrowserSorting sorting && parameter is EntityBrowserSorting expected && sorting == expected;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isChecked && isChecked && parameter is EntityBrowserSorting sorting ? (object)sorting : Binding.DoNothing;
        }
    }
}
