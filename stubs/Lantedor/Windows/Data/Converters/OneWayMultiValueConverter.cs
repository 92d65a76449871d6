// Stand-in for the UI framework's converter base (the framework assembly is not here): a multi-value converter that
// only converts one way.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Windows.Data.Converters
{
    public abstract class OneWayMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " converts one way only.");
        }
    }
}
