/*
 * Formats a UTC DateTime as local time, taking it either directly or from a named column of a
 * DataRow or DataRowView. ExtractTimezone chooses the zone from the current user's settings and,
 * when device time zones are used, from a time-zone column of the same row. ConvertToLocalTime
 * falls back to the machine's local zone when no zone is found. ConvertToString then applies
 * StringFormat or the date-only choice and appends a zone abbreviation if the user enables
 * abbreviations. ConvertForPrinting uses the same zone logic for printed output.
 */
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.TimeZone;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>
    /// Converts a <see cref="DateTime"/> value to a string representation in the local timezone.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class UtcTimeToStringConverter : FieldConverter
    {
        /// <summary>
        /// Set only in the constructors: the first two always use true, and the third takes it from
        /// its argument. It matters only when StringFormat is empty.
        /// </summary>
        private readonly bool m_displayTime;


        /// <summary>
        /// When set, it replaces both the default format and the date-only choice made by
        /// m_displayTime.
        /// </summary>
        public string StringFormat { get; set; }

        public UtcTimeToStringConverter()
        {
            m_displayTime = true;
        }

        public UtcTimeToStringConverter( Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName )
            : base( workspace, fieldName )
        {
            m_displayTime = true; //Default:True
        }

        public UtcTimeToStringConverter( Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, string fieldName, bool displayTime)
            :base( workspace, fieldName )
        {
            m_displayTime = displayTime;
        }


        public override object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            DataRow row = null;
            DateTime? dt = null;

            // Stays null-capable: a null zone means machine local time for the conversion.
            TimeZoneInfo tzFromData;

            if ( value is DateTime )
            {
                // A bare DateTime leaves row null, so ExtractTimezone cannot read a per-row zone
                // and uses the user-level choice.
                dt = (DateTime)value;
            }
            else 
            {
                if( value is DataRow )
                {
                    row = (DataRow)value;
                }
                else if ( value  is DataRowView )
                {
                    row = ( (DataRowView)value ).Row;
                }
                
                if ( row == null )
                {
                    return null;
                }
                string strFieldName = FieldName;
                // A string converter parameter overrides FieldName, so one instance can read
                // different columns in different bindings.
                if ( parameter is string )
                {
                    strFieldName = (string)parameter;
                }

                if ( strFieldName == null )
                {
                    return null;
                }

                if ( !row.Table.Columns.Contains( strFieldName ) )
                {
                    return null;
                }

                // A detached row is skipped before its column is read.
                if ( row.RowState == DataRowState.Detached )
                {
                    return null;
                }

                object fieldValue = row[strFieldName];

                // DBNull or any non-DateTime field leaves dt empty, and the method returns null.
                if ( fieldValue != null && fieldValue is DateTime )
                {
                    dt = (DateTime)fieldValue;
                }
            }

            // The zone is looked up even when dt is empty; its result is then unused.
            tzFromData = this.ExtractTimezone( row );
            
            return dt.HasValue ? ConvertToString( dt.Value, tzFromData, true ) : null;
        }

        /// <summary>
        /// Unlike Convert, this rejects MinValue and MaxValue up front with null. With
        /// NoTypeConversion it returns a DateTime in the chosen zone instead of a string.
        /// </summary>
        public override object ConvertForPrinting(object value, System.Data.DataRow row, FieldConversionSettings settings)
        {
            if (!(value is DateTime))
            {
                return null;
            }
            DateTime dateTime = (DateTime)value;
            if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
            {
                return null;
            }
            TimeZoneInfo convertTimeZone = ExtractTimezone(row);
            if (settings.NoTypeConversion)
            {
                return ConvertToLocalTime( dateTime, convertTimeZone);
            }
            else
            {
                return ConvertToString(dateTime, convertTimeZone, true);
            }
        }

        /// <summary>
        /// SourceTimeZone takes priority over TimeZoneId; an empty result means the row carries no
        /// zone column.
        /// </summary>
        private static string ExtractSourceTimeZoneColumnName(DataColumnCollection columns)
        {
            if ( columns.Contains( "SourceTimeZone" ) )
            {
                return "SourceTimeZone";
            }
            if ( columns.Contains( "TimeZoneId" ) )
            {
                return "TimeZoneId";
            }
            return string.Empty;
        }

        /// <summary>
        /// A null zone falls back to the machine's local time zone through DateTime.ToLocalTime.
        /// </summary>
        private DateTime ConvertToLocalTime( DateTime universalTime, TimeZoneInfo timeZone)
        {
            if( timeZone != null )
            {
                return TimeZoneUtil.ToLocalTime( universalTime, timeZone );
            }
            return universalTime.ToLocalTime();
        }

        private string ConvertToString( DateTime universalTime, TimeZoneInfo timeZone, bool bAppendTimezone )
        {
            DateTime localTime = ConvertToLocalTime( universalTime, timeZone );

            // MinValue, or any value less than one second before MaxValue, is treated as unset and
            // shown as an empty string.
            if( universalTime == DateTime.MinValue || (DateTime.MaxValue.Subtract(universalTime).TotalSeconds < 1)) //A test on MaxValue via the Entity table, yields a 0 ticks diff in Win32-Builds == crash.
            {
                return String.Empty;
            }

            string result = null;
            if ( string.IsNullOrEmpty( StringFormat ) )
            {
                // Without StringFormat, the default DateTime text is used for date and time, or
                // the short date alone when m_displayTime is false.
                result = m_displayTime ? localTime.ToString() : localTime.ToShortDateString();
            }
            else
            {
                result = localTime.ToString( StringFormat );
            }


            if( bAppendTimezone )
            {
                if( timeZone == null )
                {
                    // A null zone is replaced by the machine zone only for the abbreviation,
                    // matching the fallback used in ConvertToLocalTime.
                    timeZone = TimeZoneInfo.Local;
                }

                string abbreviation = GetTimeZoneAbbreviation( localTime, timeZone );

                if( !string.IsNullOrEmpty(abbreviation))
                {
                    // For example, a result of "2/3/2020 4:05 PM" with abbreviation "EST" becomes
                    // "2/3/2020 4:05 PM EST"; an empty abbreviation leaves the text unchanged.
                    result = String.Format( "{0} {1}", result, abbreviation );
                }
            }
            
            return result;
        }

        /// <summary>
        /// Returns null when there is no proxy, no current user, or no user setting that applies. A
        /// null result makes the callers use machine local time.
        /// </summary>
        private TimeZoneInfo ExtractTimezone( System.Data.DataRow row )
        {
            if ( this.Proxy == null )
            {
                return null;
            }

            TimeZoneInfo tzFromData = null;

            if ( this.Proxy.EntityManager.CurrentUser != null )
            {
                if ( this.Proxy.EntityManager.CurrentUser.UserSpecificConfigData.UseDeviceTimezones )
                {
                    if ( row != null )
                    {
                        var sourceTimeZoneColumn = ExtractSourceTimeZoneColumnName( row.Table.Columns );
                        if( !string.IsNullOrEmpty( sourceTimeZoneColumn ) )
                        {
                            // A column that holds DBNull leaves the zone null, while a row without
                            // any zone column gets TimeZoneInfo.Local; both paths end in machine
                            // local time.
                            if( !System.Convert.IsDBNull( row[sourceTimeZoneColumn] ) )
                            {
                                // The cell may hold a TimeZoneInfo directly; otherwise its text is
                                // looked up as a system time-zone id.
                                tzFromData = row[sourceTimeZoneColumn] as TimeZoneInfo;

                                if( tzFromData == null )
                                {
                                    tzFromData = TimeZoneUtil.TryFindSystemTimeZoneById( row[sourceTimeZoneColumn].ToString() );
                                }
                            }
                        }
                        else
                        {
                            tzFromData = TimeZoneInfo.Local;
                        }

                    }
                    else
                    {
                        tzFromData = TimeZoneInfo.Local;
                    }
                }
                else if ( !string.IsNullOrEmpty( this.Proxy.EntityManager.CurrentUser.UserSpecificConfigData.UseSpecificTimezone ) )
                {
                    tzFromData = TimeZoneUtil.TryFindSystemTimeZoneById( Proxy.EntityManager.CurrentUser.UserSpecificConfigData.UseSpecificTimezone );
                }
            }
            return tzFromData;
        }

        
        private string GetTimeZoneAbbreviation( DateTime dt, TimeZoneInfo timezone) 
        {
            // Abbreviations appear only when the current user enables them; otherwise an empty
            // string is returned and nothing is appended.
            if ( this.Proxy != null && this.Proxy.EntityManager.CurrentUser != null && this.Proxy.EntityManager.CurrentUser.UserSpecificConfigData.UseTimezoneAbbreviations )
            {
                return Sentinel.Resources.TLanguage.GetTimeZoneAbbreviation( timezone, dt );
            }

            return string.Empty;
        }
    }
}
