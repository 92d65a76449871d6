using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Sentinel.Resources;
using Lantedor.TimeZone;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    [ValueConversion( typeof( DateTime ), typeof( string ) )]
    public class DateTimeToStringConverter : Lantedor.Windows.Data.Converters.DateTimeToStringConverter
    {
        /// <summary>
        /// Gets or sets the Entity Guid for which to convert the datetime to a localized string
        /// </summary>
        public Guid EntityGuid { get; set; } = Guid.Empty;

        /// <summary>
        /// Gets or sets the TimeZoneService used to convert the <see cref="DateTime"/> objects in UTC to the time zone based on the associated Entity's Guid <see cref="EntityGuid"/>
        /// </summary>
        public ITimeZoneService TimeZoneService { get; set; }

        /// <summary>
        /// Gets or sets the flag in order to detect the <see cref="ITimeZoneService"/> automatically if it is not provided.
        /// </summary>
        public bool AutoDetectTimeZone { get; set; }

        /// <summary>
        /// Converts a UTC time to a string representation
        /// </summary>
        /// <param name="value">The UTC <see cref="DateTime"/> to convert</param>
        /// <param name="targetType">An object which specifies the return <see cref="Type"/></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return null;
            }
            DateTime dateTime = (DateTime)value;

            if (!ShowUnsetValue)
            {
                if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
                {
                    return null;
                }
            }

            DateTime localTime = dateTime.ToLocalTime();
            bool showDaylightIndicator = true;
            string timeZoneAbbreviation = string.Empty;

            if (TimeZoneService == null && AutoDetectTimeZone == true)
            {
                TimeZoneService = (System.Windows.Application.Current as Lantedor.Workspace.WorkspaceApplication)?.Workspace?.Services?.Get<ITimeZoneService>();
            }

            if (TimeZoneService != null)
            {
                showDaylightIndicator = TimeZoneService.IsTimeZoneDisplayed;
                if (EntityGuid != Guid.Empty)
                {
                    localTime = TimeZoneService.ConvertTimeToLocal(dateTime, EntityGuid);
                    var tz = TimeZoneService.GetTimeZone(EntityGuid);
                    timeZoneAbbreviation = TLanguage.GetTimeZoneAbbreviation(tz, localTime);
                }
                else
                {
                    localTime = TimeZoneService.ConvertTimeToLocal(dateTime, TimeZoneService.TimeZone);
                    timeZoneAbbreviation = TLanguage.GetTimeZoneAbbreviation(TimeZoneService.TimeZone, localTime);
                }
            }


            return FormatDateTime(localTime, parameter as string, timeZoneAbbreviation, showDaylightIndicator);
        }
    }

    public class WorkspaceDateTimeToStringConverter : DateTimeToStringConverter
    {
        public WorkspaceDateTimeToStringConverter()
        {
            this.AutoDetectTimeZone = true;
        }
    }
}
