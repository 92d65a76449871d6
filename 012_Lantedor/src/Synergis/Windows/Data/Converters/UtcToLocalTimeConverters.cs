using System;
using System.Windows.Data;
using Lantedor.Windows.Data.Converters;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Windows.Data.Diagnostics;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// UtcToLocalTimeConverterBase.
    /// </summary>
    public abstract class UtcToLocalTimeConverterBase : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Gets or sets the entity GUID.
        /// </summary>
        /// <value>
        /// The entity GUID.
        /// </value>
        public Guid EntityGuid { get; set; }

        /// <summary>
        /// Gets or sets the time zone service.
        /// </summary>
        /// <value>
        /// The time zone service.
        /// </value>
        public ITimeZoneService TimeZoneService { get; set; }

        #endregion

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public abstract object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        /// <summary>
        /// Initialize the properties.
        /// </summary>
        /// <param name="timeZoneService">The time zone service.</param>
        public void Initialize(ITimeZoneService timeZoneService)
        {
            TimeZoneService = timeZoneService;
        }
    }

    /// <summary>
    /// UtcToLocalTimeConverter.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(DateTime))]
    public class UtcToLocalTimeConverter : UtcToLocalTimeConverterBase
    {
        /// <summary>
        /// Converts UTC time to local time.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? convertedDateTime = null;

            if (value is DateTime)
            {
                DateTime castedValue = (DateTime)value;
                convertedDateTime = castedValue.ToLocalTime();
                if (TimeZoneService != null)
                {
                    if (EntityGuid == Guid.Empty)
                    {
                        convertedDateTime = TimeZoneService.ConvertTimeToLocal(castedValue, TimeZoneService.TimeZone);
                    }
                    else
                    {
                        convertedDateTime = TimeZoneService.ConvertTimeToLocal(castedValue, EntityGuid);
                    }
                }
            }

            return convertedDateTime;
        }

        /// <summary>
        /// Converts local time to UTC time.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? convertedDateTime = null;

            if (value is DateTime)
            {
                DateTime castedValue = (DateTime)value;
                convertedDateTime = castedValue.ToUniversalTime();
                if (TimeZoneService != null)
                {
                    if (EntityGuid == Guid.Empty)
                    {
                        convertedDateTime = TimeZoneService.ConvertTimeToUTC(castedValue, TimeZoneService.TimeZone);
                    }
                    else
                    {
                        convertedDateTime = TimeZoneService.ConvertTimeToUTC(castedValue, EntityGuid);
                    }
                }
            }

            return convertedDateTime;
        }
    }

    /// <summary>
    /// Converts an entity GUID and a UTC time to a local time string.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class EntityUtcTimeToLocalStringConverter : OneWayMultiValueConverter
    {
        #region Private Fields

        private readonly UtcTimeToLocalStringConverter m_converter = new UtcTimeToLocalStringConverter();

        #endregion

        /// <summary>
        /// Initialize the time zone service of the converter.
        /// </summary>
        /// <param name="timeZoneService">The time zone service.</param>
        public void Initialize(ITimeZoneService timeZoneService)
        {
            m_converter.TimeZoneService = timeZoneService;
        }

        /// <summary>
        /// Converts an entity GUID and a UTC time to a local time string.
        /// </summary>
        /// <param name="values">The entity GUID followed by the UTC time.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>String representing the date time in local time.</returns>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string localValue = string.Empty;

            if (values != null && values.Length == 2 && values[0] is Guid && values[1] is DateTime)
            {
                localValue = ConvertToLocalTime((Guid)values[0], (DateTime)values[1], targetType, parameter, culture);
            }

            return localValue;
        }

        /// <summary>
        /// Converts a UTC time to a local time string for the specified entity.
        /// </summary>
        /// <param name="entityGuid">The entity GUID.</param>
        /// <param name="utcTime">The UTC time.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>String representing the date time in local time.</returns>
        protected virtual string ConvertToLocalTime(Guid entityGuid, DateTime utcTime, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            m_converter.EntityGuid = entityGuid;
            return m_converter.Convert(utcTime, targetType, parameter, culture) as string;
        }
    }

    /// <summary>
    /// Converts an entity GUID and a UTC time to a local time string, showing a text at the bounds.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BoundedEntityUtcTimeToLocalStringConverter : EntityUtcTimeToLocalStringConverter
    {
        #region Properties

        /// <summary>
        /// Gets or sets the lower bound.
        /// </summary>
        public DateTime LowerBound { get; set; }

        /// <summary>
        /// Gets or sets the upper bound.
        /// </summary>
        public DateTime UpperBound { get; set; }

        /// <summary>
        /// Gets or sets the text shown at or below the lower bound.
        /// </summary>
        public string LowerBoundText { get; set; }

        /// <summary>
        /// Gets or sets the text shown at or above the upper bound.
        /// </summary>
        public string UpperBoundText { get; set; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundedEntityUtcTimeToLocalStringConverter"/> class.
        /// </summary>
        public BoundedEntityUtcTimeToLocalStringConverter()
        {
            LowerBound = DateTime.MinValue;
            UpperBound = DateTime.MaxValue;
            UpperBoundText = LowerBoundText = TLanguage.GetString(832);
        }

        /// <summary>
        /// Converts a UTC time to a local time string for the specified entity, or returns the bound text.
        /// </summary>
        /// <param name="entityGuid">The entity GUID.</param>
        /// <param name="utcTime">The UTC time.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>String representing the date time in local time.</returns>
        protected override string ConvertToLocalTime(Guid entityGuid, DateTime utcTime, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string localValue;

            if (utcTime <= LowerBound)
            {
                localValue = LowerBoundText;
            }
            else if (utcTime >= UpperBound)
            {
                localValue = UpperBoundText;
            }
            else
            {
                localValue = base.ConvertToLocalTime(entityGuid, utcTime, targetType, parameter, culture);
            }

            return localValue;
        }
    }

}
