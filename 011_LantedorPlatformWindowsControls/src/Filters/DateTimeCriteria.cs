/*
 * Models a date/time filter in one of two modes: an absolute window with optional from and to
 * bounds, or a relative span of Quanta units of a RelativeTimeUnit counted back from now. Each
 * absolute bound has a flag saying whether a clock time was chosen, and all state is stored as XML
 * attributes. The static Flatten methods turn a criteria into a DataRange<DateTime> in UTC for
 * querying. FlattenDate widens bounds to whole calendar days in the current user's selected time
 * zone, while FlattenTime keeps exact instants. InitializeFromFields maps a server TimeSpan onto a
 * relative criteria, and GetSummary and GetShortSummary build display text from the same state.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Device.Location;
using System.Xml.Schema;
using System.Text;

using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Sentinel.Resources;
using Lantedor.Utils;
using Lantedor.TimeZone;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    [XmlRoot]
    public sealed class DateTimeCriteria : Criteria
    {
        /// <summary>
        /// Values written into a flattened range for a side that is switched off; that side is
        /// always paired with FieldRangeType.None, so the range stays well formed without a real
        /// bound there.
        /// </summary>
        private static readonly DateTime ReportQueryContextMinDate = new DateTime(1800, 1, 1);
        private static readonly DateTime ReportQueryContextMaxDate = new DateTime(3000, 1, 1);

        /// <summary>
        /// Decides which state is read: true uses FromTime, ToTime and the Is* flags, false uses
        /// Quanta and TimeUnit.
        /// </summary>
        [XmlAttribute]
        public bool IsAbsolute { get; set; }

        /// <summary>
        /// Number of TimeUnit steps to look back in relative mode; the parameterless constructor
        /// sets it to 1, while the absolute constructors leave it at 0.
        /// </summary>
        [XmlAttribute]
        public int Quanta { get; set; }

        [XmlAttribute]
        public DateTime FromTime { get; set; }

        [XmlAttribute]
        public DateTime ToTime { get; set; }

        /// <summary>
        /// Enables the lower bound; when false, flattening writes ReportQueryContextMinDate with
        /// FieldRangeType.None, and ToDataRange passes FromTime through unchanged but with operator
        /// None.
        /// </summary>
        [XmlAttribute]
        public bool IsFrom { get; set; }

        /// <summary>
        /// Marks that a clock time, not just a date, was picked for FromTime; only
        /// IsValid-independent display code (GetShortSummary) reads it, and the Flatten methods
        /// ignore it.
        /// </summary>
        [XmlAttribute]
        public bool IsFromTimeSet { get; set; }
        
        /// <summary>
        /// Enables the upper bound, mirroring IsFrom with ReportQueryContextMaxDate and
        /// FieldRangeType.LessOrEqual.
        /// </summary>
        [XmlAttribute]
        public bool IsTo { get; set; }

        [XmlAttribute]
        public bool IsToTimeSet { get; set; }

        [XmlAttribute]
        public RelativeTimeUnit TimeUnit { get; set; }

        /// <summary>
        /// Needed by XmlSerializer; IsAbsolute stays false, so a new instance means one day back
        /// until attributes overwrite it.
        /// </summary>
        public DateTimeCriteria()
        {
            this.Quanta = 1;
            this.TimeUnit = RelativeTimeUnit.Days;
        }

        /// <summary>
        /// Absolute range with both bounds enabled and neither marked as having a clock time.
        /// </summary>
        public DateTimeCriteria(DateTime fromTime, DateTime toTime) : this(fromTime, toTime, true, true)
        {
        }

        public DateTimeCriteria(DateTime fromTime, DateTime toTime, bool isFrom, bool isTo): this(fromTime, toTime, isFrom, isTo, false, false)
        {
        }

        /// <summary>
        /// Full absolute constructor; Quanta and TimeUnit keep their type defaults because this
        /// constructor does not chain to the parameterless one.
        /// </summary>
        public DateTimeCriteria(DateTime fromTime, DateTime toTime, bool isFrom, bool isTo, bool isFromTimeSet, bool isToTimeSet)
        {
            this.FromTime = fromTime;
            this.ToTime = toTime;
            this.IsFrom = isFrom;
            this.IsTo = isTo;
            this.IsFromTimeSet = isFromTimeSet;
            this.IsToTimeSet = isToTimeSet;
            this.IsAbsolute = true;
        }

        /// <summary>
        /// Relative constructor; FromTime and ToTime stay DateTime.MinValue and every Is* flag
        /// stays false.
        /// </summary>
        public DateTimeCriteria(int quanta, RelativeTimeUnit timeUnit)
        {
            this.Quanta = quanta;
            this.TimeUnit = timeUnit;
            this.IsAbsolute = false;
        }

        /// <summary>
        /// Only a TimeSpan value changes this criteria; any other value type leaves the state set
        /// by the base call and earlier construction.
        /// </summary>
        public override void InitializeFromFields(IDatastoreProxy proxy, string fieldName, object value, FieldsCollection fields)
        {
            base.InitializeFromFields(proxy, fieldName, value, fields);

            // Convert the time span retrieved from the server into a relative quantity and time unit
            if (value is TimeSpan)
            {
                this.IsAbsolute = false;

                TimeSpan timeSpanValue = (TimeSpan)value;

                // Thresholds run from the largest unit down, the first match wins, and the cast
                // truncates. For example, 400 days gives 1 Years, 45 days gives 1 Months (45/31),
                // and 10.5 days gives 10 Days.
                if (timeSpanValue.TotalDays >= 365)
                {
                    // Massage it to be the last year.
                    this.Quanta = (int)(timeSpanValue.TotalDays / 365);
                    this.TimeUnit = RelativeTimeUnit.Years;
                }
                else if (timeSpanValue.TotalDays >= 31)
                {
                    // Massage it to be the last month.
                    this.Quanta = (int)(timeSpanValue.TotalDays / 31);
                    this.TimeUnit = RelativeTimeUnit.Months;
                }
                else if (timeSpanValue.TotalDays >= 1)
                {
                    // Massage it to be the last day.
                    this.Quanta = (int)timeSpanValue.TotalDays;
                    this.TimeUnit = RelativeTimeUnit.Days;
                }
                else if (timeSpanValue.TotalHours > 1)
                {
                    // Massage it to be the last hours.
                    this.Quanta = (int)timeSpanValue.TotalHours;
                    // The sub-day tests use a strict greater-than, so exactly one hour falls
                    // through to 60 Minutes. A span of one second or less matches no branch and
                    // leaves Quanta and TimeUnit as they were, although IsAbsolute has already
                    // been cleared.
                    this.TimeUnit = RelativeTimeUnit.Hours;
                }
                else if (timeSpanValue.TotalMinutes > 1)
                {
                    // Massage it to be the last min.
                    this.Quanta = (int)timeSpanValue.TotalMinutes;
                    this.TimeUnit = RelativeTimeUnit.Minutes;
                }
                else if (timeSpanValue.TotalSeconds > 1)
                {
                    // Massage it to be the last s.
                    this.Quanta = (int)timeSpanValue.TotalSeconds;
                    this.TimeUnit = RelativeTimeUnit.Seconds;
                }
            }
        }

        /// <summary>
        /// Keeps the exact instants of both bounds, unlike FlattenAbsoluteDateRange, which widens
        /// them to whole days. A bound that is switched off keeps the fixed min or max date.
        /// </summary>
        public static DataRange<DateTime> FlattenAbsoluteTimeRange(DateTime fromTime, DateTime toTime, bool isFrom, bool isTo, TimeZoneInfo userSpecificTimeZone)
        {
            DateTime lowerTime = ReportQueryContextMinDate;
            DateTime upperTime = ReportQueryContextMaxDate;

            if (isFrom)
            {
                // Without a user time zone, DateTime.ToUniversalTime treats Local and Unspecified
                // values as machine-local time and returns Utc values unchanged; with one, the
                // conversion is left to TimeZoneUtil.
                lowerTime = userSpecificTimeZone == null
                                ? fromTime.ToUniversalTime()
                                : TimeZoneUtil.ToUniversalTime(fromTime, userSpecificTimeZone);
            }
            if (isTo)
            {
                upperTime = userSpecificTimeZone == null
                                ? toTime.ToUniversalTime()
                                : TimeZoneUtil.ToUniversalTime(toTime, userSpecificTimeZone);
            }

            // Both bounds are inclusive when enabled; a switched-off side gets None so its fixed
            // date does not act as a limit.
            FieldRangeType lowerBoundOperator = isFrom ? FieldRangeType.GreaterOrEqual : FieldRangeType.None;
            FieldRangeType upperBoundOperator = isTo ? FieldRangeType.LessOrEqual : FieldRangeType.None;

            return new DataRange<DateTime>(lowerTime, lowerBoundOperator, upperTime, upperBoundOperator);
        }

        /// <summary>
        /// A null criteria returns null. Otherwise proxy must be non-null with a current user,
        /// because both paths read that user's SelectedTimeZone. Relative criteria become whole
        /// calendar days through FlattenRelativeDateRange.
        /// </summary>
        public static DataRange<DateTime> FlattenDate(IDatastoreProxy proxy, DateTimeCriteria criteria)
        {
            if(criteria == null)
                return null;

            if(criteria.IsAbsolute)
                return FlattenAbsoluteDateRange(criteria.FromTime, criteria.ToTime, criteria.IsFrom, criteria.IsTo, proxy.EntityManager.CurrentUser.SelectedTimeZone);

            return FlattenRelativeDateRange(criteria.Quanta, criteria.TimeUnit, proxy.EntityManager.CurrentUser.SelectedTimeZone);
        }

        /// <summary>
        /// Unlike FlattenDate, the relative path here takes no time zone and does not touch proxy,
        /// because FlattenRelativeTimeRange works purely from DateTime.UtcNow.
        /// </summary>
        public static DataRange<DateTime> FlattenTime(IDatastoreProxy proxy, DateTimeCriteria criteria)
        {
            if (criteria == null)
                return null;

            if (criteria.IsAbsolute)
                return FlattenAbsoluteTimeRange(criteria.FromTime, criteria.ToTime, criteria.IsFrom, criteria.IsTo, proxy.EntityManager.CurrentUser.SelectedTimeZone);

            return FlattenRelativeTimeRange(criteria.Quanta, criteria.TimeUnit);
        }

        /// <summary>
        /// Builds an inclusive UTC window that ends at the current instant and starts at whatever
        /// TimeHelper.Substract returns for now, timeUnit and quanta.
        /// </summary>
        public static DataRange<DateTime> FlattenRelativeTimeRange(int quanta, RelativeTimeUnit timeUnit)
        {
            DateTime now = DateTime.UtcNow;
            DateTime lowerTime = DateTime.MinValue;

            try
            {
                lowerTime = TimeHelper.Substract(now, timeUnit, quanta);
            }
            catch (ArgumentOutOfRangeException)
            {
                // Use DateTime.MinValue instead.
            }

            return new DataRange<DateTime>(lowerTime, FieldRangeType.GreaterOrEqual, now, FieldRangeType.LessOrEqual);
        }

        /// <summary>
        /// Only GreaterOrEqual enables the lower side and only LessOrEqual enables the upper side;
        /// any other operator turns that side off. The result is always absolute, with both
        /// time-set flags false.
        /// </summary>
        public static DateTimeCriteria FromDataRange(DataRange<DateTime> range)
        {
            return new DateTimeCriteria(range.LowerBound, range.UpperBound, range.LowerBoundOperator == FieldRangeType.GreaterOrEqual, range.UpperBoundOperator == FieldRangeType.LessOrEqual);
        }

        /// <summary>
        /// Returns the stored values with no UTC conversion or day widening, and a switched-off
        /// side still carries its raw time. A round trip through FromDataRange keeps times and
        /// enable flags but loses IsFromTimeSet and IsToTimeSet.
        /// </summary>
        public DataRange<DateTime> ToDataRange()
        {
            FieldRangeType lowerBoundOperator = this.IsFrom ? FieldRangeType.GreaterOrEqual : FieldRangeType.None;
            FieldRangeType upperBoundOperator = this.IsTo ? FieldRangeType.LessOrEqual : FieldRangeType.None;

            return new DataRange<DateTime>(this.FromTime, lowerBoundOperator, this.ToTime, upperBoundOperator);
        }

        /// <summary>
        /// Builds the long-form text from localized resource strings. An absolute criteria with
        /// neither bound enabled yields an empty summary.
        /// </summary>
        public override CriteriaSummary GetSummary(IDatastoreProxy proxy)
        {
            string result = string.Empty;

            if (this.IsAbsolute)
            {
                if (this.IsFrom && this.IsTo)
                {
                    // Resource 7328 is used as a format string with FromTime as {0} and ToTime as
                    // {1}.
                    result = string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(7328), this.FromTime, this.ToTime);
                    
                }
                else if (this.IsFrom)
                {
                    result = Lantedor.Sentinel.Resources.TLanguage.GetString(337) + " " + this.FromTime;
                }
                else if (this.IsTo)
                {
                    result = Lantedor.Sentinel.Resources.TLanguage.GetString(338) + " " + this.ToTime;
                }

            }
            else
            {
                // Relative mode fills resource 930 with Quanta as {0} and the converter's text for
                // TimeUnit as {1}.
                string Time = RelativeTimeUnitToStringConverter.Convert(this.TimeUnit);
                result = string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(930), this.Quanta, Time);
            }

            return new CriteriaSummary(result);
        }

        /// <summary>
        /// Short summary ideal for lower the width a range summary
        /// </summary>
        public CriteriaSummary GetShortSummary(IDatastoreProxy proxy)
        {
            // Works on local copies of the state and normalizes the upper bound first, so the
            // later branches can assume a closed range in most cases. Date comparisons use the
            // machine's local clock through DateTime.Today and DateTime.Now.
            string result = string.Empty;

            if (this.IsAbsolute)
            {
                // This check runs before enable flags are considered, so a switched-off bound can
                // still trigger it. Equal times pass here even though IsValid rejects them.
                if (DateTime.Compare(this.FromTime, this.ToTime) > 0)
                {
                    return new CriteriaSummary("Invalid time range");
                }

                // These copies let the code below move ToTime to today and switch on the upper
                // bound without changing the criteria itself.
                DateTime fromTime = this.FromTime;
                DateTime toTime = this.ToTime;

                bool isFromTimeSet = this.IsFromTimeSet;
                bool isToTimeSet = this.IsToTimeSet;

                bool isFrom = this.IsFrom;
                bool isTo = this.IsTo;

                // Toggle on the "To" component if it's not set
                if (isTo && DateTime.Compare(toTime.Date, DateTime.Today) > 0 ||
                    (!isToTimeSet && !isTo))
                {
                    // An upper bound after today is clamped to today. A switched-off upper bound
                    // with no time marked is also treated as today. Either way the time flag is
                    // cleared, so the range reads as running through the current day.
                    isToTimeSet = false;
                    toTime = DateTime.Today;
                    isTo = true;
                }

                // Date Range?
                if (isFrom && isTo)
                {
                    // Both bounds fall on one day. That day is labeled "Today" or resource 8029
                    // when it matches the current day or the one before it; otherwise the date is
                    // shown with its year, as "MMM dd" when a time was set and the culture
                    // month-day pattern "M" when none was.
                    if (DateTime.Compare(fromTime.Date, toTime.Date) == 0)
                    {
                        if (DateTime.Compare(toTime.Date, DateTime.Today) == 0)
                        {
                            result = "Today";
                        }
                        else if (DateTime.Compare(toTime.Date, DateTime.Today.AddDays(-1)) == 0)
                        {
                            result = TLanguage.GetString(8029);
                        }
                        else
                        {
                            result = (isFromTimeSet || isToTimeSet ? fromTime.ToString("MMM dd") : fromTime.ToString("M")) + " " + fromTime.Year;
                        }

                        // Appends clock times. Both set gives resource 339, the from time,
                        // resource 341, then the to time. Only one set appends resource 337 or 338
                        // with that time.
                        if (isFromTimeSet || isToTimeSet)
                        {
                            if (isFromTimeSet && isToTimeSet)
                            {
                                result = result + " " + TLanguage.GetString(339).ToLower() + " " + fromTime.ToString("t") + " " + TLanguage.GetString(341) + " " + toTime.ToString("t");
                            }
                            else if (isFromTimeSet)
                            {
                                result = result + " " + TLanguage.GetString(337).ToLower() + " " + fromTime.ToString("t");
                            }
                            else
                            {
                                result = result + " " + TLanguage.GetString(338).ToLower() + " " + toTime.ToString("t");
                            }
                        }

                    }
                    else
                    {
                        // Start
                        string startString;
                        // Within the current year the start drops the year and becomes resource
                        // 8029 when it is the previous day. Otherwise it uses "M" only when
                        // neither bound has a time and "MMM dd" when either does, so both ends
                        // share a style.
                        if (fromTime.Year.Equals(DateTime.Now.Year))
                        {
                            startString = fromTime.Date.Equals(DateTime.Today.AddDays(-1)) ? TLanguage.GetString(8029).ToLower() :
                                (!isToTimeSet && !isFromTimeSet) ? fromTime.Date.ToString("M") :
                                fromTime.Date.ToString("MMM dd");

                            if (isFromTimeSet)
                            {
                                startString += ", " + fromTime.ToString("t");
                            }
                        }
                        else
                        {
                            startString = !isFromTimeSet
                                ? fromTime.ToString("MMM dd") + " " + fromTime.Year
                                : fromTime.Date.ToString("MMM dd") + " " + fromTime.Year + ", " + fromTime.ToString("t");
                        }

                        // To
                        string endString;
                        // An end in the current month whose day is today or the previous day reads
                        // "today" or resource 8029. The comparison uses day numbers within the
                        // current month.
                        if (toTime.Year.Equals(DateTime.Now.Year))
                        {
                            if (toTime.Month.Equals(DateTime.Now.Month) && (toTime.Day.Equals(DateTime.Now.Day) || toTime.Day.Equals(DateTime.Now.AddDays(-1).Day)))
                            {
                                endString = toTime.Day.Equals(DateTime.Now.Day) ? "today" : TLanguage.GetString(8029).ToLower();
                            }
                            else
                            {
                                endString = (!isToTimeSet && !isFromTimeSet) ? toTime.Date.ToString("M") :
                                    toTime.Date.ToString("MMM dd");
                            }

                            if (isToTimeSet)
                            {
                                endString += ", " + toTime.ToString("t");
                            }
                        }
                        else
                        {
                            endString = !isToTimeSet
                                ? toTime.ToString("MMM dd") + " " + toTime.Year
                                : toTime.Date.ToString("MMM dd") + " " + toTime.Year + ", " + toTime.ToString("t");
                        }

                        // An open-ended range reaching today with no end time becomes "Since
                        // <start>"; any other range becomes "<start> to <end>".
                        if (DateTime.Compare(toTime.Date, DateTime.Today) == 0 && !isToTimeSet)
                        {
                            result = "Since " + startString;
                        }
                        else
                        {
                            result = startString + " to " + endString;
                        }
                    }
                }
                else if (isTo)
                {
                    // Only an upper bound remains: resource 6785 followed by today, resource 8029,
                    // or the "M" date. The year is added when the date is outside the current
                    // year, and the to time is appended after resource 338 when it is set.
                    result = TLanguage.GetString(6785);

                    if (DateTime.Now.Year.Equals(toTime.Year))
                    {
                        if (DateTime.Compare(toTime.Date, DateTime.Today) == 0)
                        {
                            result += " today";
                        }
                        else if (DateTime.Compare(toTime.Date, DateTime.Today.AddDays(-1)) == 0)
                        {
                            result = result + " " + TLanguage.GetString(8029).ToLower();
                        }
                        else
                        {
                            result += " " + toTime.Date.ToString("M");
                        }
                    }
                    else
                    {
                        result = result + " " + toTime.Date.ToString("M") + " " + toTime.Year;
                    }

                    if (isToTimeSet)
                    {
                        result = result + ", " + TLanguage.GetString(338) + " " + toTime.ToString("t");
                    }
                }

            }
            else
            {
                // A Quanta above one gives "Since", resource 7999, the count and the converted
                // unit. A Quanta of one or less gives "Since" plus resource 8029 for Days, or
                // resource 7999 plus the lowercased enum name for other units.
                string Time = RelativeTimeUnitToStringConverter.Convert(this.TimeUnit);
                if (this.Quanta > 1)
                    result = "Since " + TLanguage.GetString(7999).ToLower() + " " + this.Quanta + " " + Time;
                else
                    result =  this.TimeUnit == RelativeTimeUnit.Days ? "Since " + TLanguage.GetString(8029).ToLower() : "Since " + TLanguage.GetString(7999).ToLower() + " " + this.TimeUnit.ToString().ToLower();
            }

            return new CriteriaSummary(result);
        }

        /// <summary>
        /// Relative criteria are always valid. An absolute one needs at least one enabled bound,
        /// and with both enabled FromTime must be strictly earlier than ToTime.
        /// </summary>
        public bool IsValid()
        {
            if (IsAbsolute)
            {
                if (!IsFrom && !IsTo)
                {
                    return false;
                }

                if (IsFrom && IsTo && FromTime >= ToTime)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Widens an absolute range to whole days in the given time zone before converting to UTC,
        /// so a query covers full calendar days.
        /// </summary>
        private static DataRange<DateTime> FlattenAbsoluteDateRange(DateTime fromTime, DateTime toTime, bool isFrom, bool isTo, TimeZoneInfo userSpecificTimeZone)
        {

            DateTime lowerTime = ReportQueryContextMinDate;
            DateTime upperTime = ReportQueryContextMaxDate;

            if (isFrom)
            {
                // The lower bound is midnight at the start of the from date.
                lowerTime = userSpecificTimeZone == null
                                ? fromTime.Date.ToUniversalTime()
                                : TimeZoneUtil.ToUniversalTime(fromTime.Date, userSpecificTimeZone);
            }

            if (isTo)
            {
                // The upper bound is the last moment of the to date. For example, a to date of
                // some day becomes 23:59:59.998 on that same day, so LessOrEqual includes
                // everything logged that day.
                DateTime toQueryTime = toTime.Date.Add(new TimeSpan(0, 23, 59, 59, 998));

                upperTime = userSpecificTimeZone == null
                                ? toQueryTime.ToUniversalTime()
                                : TimeZoneUtil.ToUniversalTime(toQueryTime, userSpecificTimeZone);
            }

            FieldRangeType lowerBoundOperator = isFrom ? FieldRangeType.GreaterOrEqual : FieldRangeType.None;
            FieldRangeType upperBoundOperator = isTo ? FieldRangeType.LessOrEqual : FieldRangeType.None;

            return new DataRange<DateTime>(lowerTime, lowerBoundOperator, upperTime, upperBoundOperator);
        }

        /// <summary>
        /// Turns a relative span into a window of whole local calendar days ending today, then
        /// reuses FlattenAbsoluteDateRange for the time zone conversion.
        /// </summary>
        private static DataRange<DateTime> FlattenRelativeDateRange(int quanta, RelativeTimeUnit timeUnit, TimeZoneInfo userSpecificTimeZone)
        {
            DateTime now = DateTime.Now;
            DateTime startTime = DateTime.MinValue;

            switch (timeUnit)
            {
                case RelativeTimeUnit.Years:
                    try
                    {
                        // If the subtraction leaves the DateTime range, startTime stays
                        // DateTime.MinValue; the same fallback applies to each unit below.
                        startTime = now.AddYears(-quanta);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Use DateTime.MinValue instead.
                    }
                    break;
                case RelativeTimeUnit.Months:
                    try
                    {
                        startTime = now.AddMonths(-quanta);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Use DateTime.MinValue instead.
                    }
                    break;
                case RelativeTimeUnit.Weeks:
                    try
                    {
                        startTime = now.AddDays(-quanta * 7);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Use DateTime.MinValue instead.
                    }
                    break;
                case RelativeTimeUnit.Days:
                    try
                    {
                        startTime = now.AddDays(-quanta);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Use DateTime.MinValue instead.
                    }
                    break;
                case RelativeTimeUnit.Hours:
                case RelativeTimeUnit.Minutes:
                case RelativeTimeUnit.Seconds:
                    // Sub-day units collapse to the current moment, so the result covers only
                    // today.
                    startTime = now;
                    break;
                default:
                    // Any other enum value is rejected rather than given a default span.
                    throw new ArgumentOutOfRangeException("timeUnit");
            }

            // Moves the start forward a day so the count includes today. Days with Quanta 1 starts
            // exactly one day back, is moved to today, and gives only today. Days with Quanta 7
            // gives the six previous days plus today. Quanta 0 leaves a zero gap, so the window is
            // today only.
            if ((now - startTime).TotalDays >= 1)
            {
                startTime = startTime.AddDays(1);
            }

            // Both ends are passed as dates with both bounds enabled, so the result is always a
            // closed range.
            return FlattenAbsoluteDateRange(startTime.Date, now.Date, true, true, userSpecificTimeZone);
        }
    }
}
