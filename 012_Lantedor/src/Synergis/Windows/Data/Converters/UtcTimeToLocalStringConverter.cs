using System;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converter used to convert UTC time to local string.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class UtcTimeToLocalStringConverter : UtcToLocalTimeConverterBase
    {
        /// <summary>
        /// Converts a <see cref="T:System.DateTime" />. The date and time will be the local time if a time zone service is
        /// available to convert between UTC and local time. If such a <see cref="IWorkstationTimeZoneService " /> is not
        /// available then the converter will return the time in UTC as a string. The date and time format will reflect the
        /// time in UTC if the service is not available but may be relative to the time zone if the service is available. This
        /// makesit easier for the user to identify if a conversion has taken place or not.
        /// </summary>
        /// <param name="value">The <see cref="T:System.DateTime" /> value to convert to string.</param>
        /// <param name="targetType">This parameter is not used.</param>
        /// <param name="parameter">The <see cref="DateTimeType"/> used to format the date time.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>
        /// String representing the date time in local time.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string localValue = string.Empty;
            var type = DateTimeType.DatetimeWithSeconds;
            if (value != null && value is DateTime)
            {
                localValue = value.ToString();
                if (parameter != null && parameter is DateTimeType)
                {
                    type = (DateTimeType)parameter;
                }
                if (TimeZoneService != null)
                {
                    try
                    {
                        if (EntityGuid == Guid.Empty)
                        {
                            localValue = TimeZoneService.ConvertDateTimeToLocalString((DateTime)value, TimeZoneService.TimeZone, type);
                        }
                        else
                        {
                            localValue = TimeZoneService.ConvertDateTimeToLocalString((DateTime)value, EntityGuid, type);
                        }
                    }
                    catch (TimeZoneNotFoundException)
                    {
                        // The time zone may not be found; the UTC string is kept.
                    }
                }
            }

            return localValue;
        }

        /// <summary>
        /// <b>NotImplemented</b>
        /// Converts a <see cref="DateTime"/> to another value.
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
