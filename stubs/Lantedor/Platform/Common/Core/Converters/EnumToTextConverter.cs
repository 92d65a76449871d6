// Stand-in for the client framework's converters (the framework assembly is not here): an enumeration value as its
// localized text, and back.
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Common.Core.Converters
{
    [ValueConversion(typeof(Enum), typeof(string))]
    public class EnumToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum enumValue ? TLanguage.GetString(enumValue) : value?.ToString();
        }

        /// <summary>
        /// The value of the target enumeration whose text is the given one; DoNothing when none has it.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Type enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            string text = value as string;
            if (text == null || !enumType.IsEnum)
            {
                return Binding.DoNothing;
            }
            object match = Enum.GetValues(enumType).Cast<Enum>().FirstOrDefault(item => TLanguage.GetString(item) == text || item.ToString() == text);
            return match ?? Binding.DoNothing;
        }
    }
}
