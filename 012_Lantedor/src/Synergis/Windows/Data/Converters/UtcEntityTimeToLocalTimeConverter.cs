using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Same as <see cref="UtcToLocalTimeConverter"/> but takes a <see cref="Guid"/>
    /// to specify the entity the UTC time refers to and takes its time offset into account.
    /// </summary>
    public sealed class UtcEntityTimeToLocalTimeConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets the time zone service used to perform converstions
        /// </summary>
        public ITimeZoneService TimeZoneService { get; set; }

        private readonly UtcToLocalTimeConverter m_converter = new UtcToLocalTimeConverter();


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Guid)
            {
                m_converter.EntityGuid = (Guid)parameter;
                m_converter.TimeZoneService = TimeZoneService;
                return m_converter.Convert(value, targetType, parameter, culture);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Guid)
            {
                m_converter.EntityGuid = (Guid)parameter;
                m_converter.TimeZoneService = TimeZoneService;
                return m_converter.ConvertBack(value, targetType, parameter, culture);
            }
            return value;
        }
    }
}
