using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Resources;
using Lantedor.TimeZone;
using Lantedor.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for DateTimeRangePicker.xaml
    /// </summary>
    public partial class DateTimeRangePicker : UserControl, IDisposable
    {
        #region Dependency properties

        /// <summary>
        /// A constant that indicates whether the filter is can be deactivated.
        /// </summary>
        public static readonly DependencyProperty CanDeactivateProperty =
            DependencyProperty.Register(nameof(CanDeactivate), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(false));

        /// <summary>
        /// A constant that indicates whether partial absolute date is allowed.
        /// </summary>
        public static readonly DependencyProperty CanPartialAbsoluteProperty =
            DependencyProperty.Register(nameof(CanPartialAbsolute), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(true, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates the current time range type (relative or absolute).
        /// </summary>
        public static readonly DependencyProperty CurrentTimeRangeTypeProperty =
            DependencyProperty.Register(nameof(CurrentTimeRangeType), typeof(DateTimeRangeType), typeof(DateTimeRangePicker),
            new PropertyMetadata(DateTimeRangeType.Relative, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates the initial offset.
        /// </summary>
        public static readonly DependencyProperty InitialOffsetProperty =
            DependencyProperty.Register(nameof(InitialOffset), typeof(TimeSpan), typeof(DateTimeRangePicker),
            new UIPropertyMetadata(DateTimeFilter.DefaultInitialOffset, OnOffsetsChanged));

        /// <summary>
        /// A constant that indicates if we are dealing with day range.
        /// </summary>
        public static readonly DependencyProperty IsDayRangeProperty =
            DependencyProperty.Register(nameof(IsDayRange), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(false, OnPropertyIsDayRangeChanged));

        /// <summary>
        /// A constant that indicates if the From date time is set.
        /// </summary>
        public static readonly DependencyProperty IsFromProperty =
            DependencyProperty.Register(nameof(IsFrom), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(true, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates if the time of the From date time is set.
        /// </summary>
        public static readonly DependencyProperty IsFromTimeSetProperty =
            DependencyProperty.Register(nameof(IsFromTimeSet), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(false));

        /// <summary>
        /// A constant that indicates if the To date time is set.
        /// </summary>
        public static readonly DependencyProperty IsToProperty =
            DependencyProperty.Register(nameof(IsTo), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(true, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates if the time of the To date time is set.
        /// </summary>
        public static readonly DependencyProperty IsToTimeSetProperty =
            DependencyProperty.Register(nameof(IsToTimeSet), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(false));

        /// <summary>
        /// A constant that indicates if the value of the filter is valid.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register(nameof(IsValid), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(true, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates that the filter is within the allowable range or not.
        /// </summary>
        public static readonly DependencyProperty IsWithinRangeProperty =
            DependencyProperty.Register(nameof(IsWithinRange), typeof(bool), typeof(DateTimeRangePicker),
            new PropertyMetadata(true));

        /// <summary>
        /// A constant that indicates the maximum offset.
        /// </summary>
        public static readonly DependencyProperty MaximumOffsetProperty =
            DependencyProperty.Register(nameof(MaximumOffset), typeof(TimeSpan), typeof(DateTimeRangePicker),
            new PropertyMetadata(DateTimeFilter.DefaultMaximumOffset, OnOffsetsChanged));

        /// <summary>
        /// A constant that indicates the minimum offset.
        /// </summary>
        public static readonly DependencyProperty MinimumOffsetProperty =
            DependencyProperty.Register(nameof(MinimumOffset), typeof(TimeSpan), typeof(DateTimeRangePicker),
            new PropertyMetadata(DateTimeFilter.DefaultMinimumOffset, OnOffsetsChanged));

        /// <summary>
        /// A constant that indicates the quanta.
        /// </summary>
        public static readonly DependencyProperty QuantaProperty =
            DependencyProperty.Register(nameof(Quanta), typeof(int), typeof(DateTimeRangePicker),
            new PropertyMetadata(1, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates the time from of the range.
        /// </summary>
        public static readonly DependencyProperty TimeFromProperty =
            DependencyProperty.Register(nameof(TimeFrom), typeof(DateTime), typeof(DateTimeRangePicker),
            new PropertyMetadata(DateTime.Now - new TimeSpan(0, 1, 0, 0), OnPropertyTimeFromChanged));

        /// <summary>
        /// A constant that indicates the time to of the range.
        /// </summary>
        public static readonly DependencyProperty TimeToProperty =
            DependencyProperty.Register(nameof(TimeTo), typeof(DateTime), typeof(DateTimeRangePicker),
            new PropertyMetadata(DateTime.Now, OnPropertyTimeToChanged));

        /// <summary>
        /// A constant that indicates the time unit in a relative time range.
        /// </summary>
        public static readonly DependencyProperty TimeUnitProperty =
            DependencyProperty.Register(nameof(TimeUnit), typeof(RelativeTimeUnit), typeof(DateTimeRangePicker),
            new PropertyMetadata(RelativeTimeUnit.Day, OnPropertiesChanged));

        /// <summary>
        /// A constant that indicates the timezone of the range.
        /// </summary>
        public static readonly DependencyProperty TimeZoneProperty =
            DependencyProperty.Register(nameof(TimeZone), typeof(TimeZoneInfo), typeof(DateTimeRangePicker),
            new PropertyMetadata(TimeZoneInfo.Local, OnPropertyTimeZoneChanged));

        /// <summary>
        /// A constant that indicates whether the relative range goes into the future.
        /// </summary>
        public static readonly DependencyProperty IsDateTimeInFutureProperty =
            DependencyProperty.Register(nameof(IsDateTimeInFuture), typeof(bool), typeof(DateTimeRangePicker),
            new UIPropertyMetadata(false, IsDateTimeInFuturePropertyChangedCallback));

        /// <summary>
        /// A constant that indicates the label of the relative time range.
        /// </summary>
        public static readonly DependencyProperty RelativeTimeRangeLabelProperty =
            DependencyProperty.Register(nameof(RelativeTimeRangeLabel), typeof(string), typeof(DateTimeRangePicker),
            new PropertyMetadata(TLanguage.GetString(936)));

        #endregion

        #region Protected members

        /// <summary>
        /// Occurs when a property related to the date time range has changed.
        /// </summary>
        public event EventHandler PropertyChanged;
        private DateTime? m_previousDateTimeFrom;
        private DateTime? m_previousDateTimeTo;
        private TimeSpan? m_previousTimeFrom;
        private TimeSpan? m_previousTimeTo;

        #endregion

        //-----------------------------------------------------------------------------
        // DateTimeRangePicker
        //-----------------------------------------------------------------------------
        #region ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DateTimeRangePicker()
        {
            SetupInitialFromTo(); // caution - necessary to call this before calling InitializeComponents
            InitializeComponent();
            InitializeResources();

            m_dtDateFrom.CloseClicked += OnDateFromClosed;
            m_dtTimeFrom.CloseClicked += OnTimeFromClosed;
            m_dtDateTo.CloseClicked += OnDateToClosed;
            m_dtTimeTo.CloseClicked += OnTimeToClosed;
        }

        /// <summary>
        /// Release instance resources.
        /// </summary>
        public void Dispose()
        {
            if (m_dtDateFrom != null)
            {
                m_dtDateFrom.Dispose();
                m_dtDateFrom = null;
            }
            if (m_dtTimeFrom != null)
            {
                m_dtTimeFrom.Dispose();
                m_dtTimeFrom = null;
            }
            if (m_dtDateTo != null)
            {
                m_dtDateTo.Dispose();
                m_dtDateTo = null;
            }
            if (m_dtTimeTo != null)
            {
                m_dtTimeTo.Dispose();
                m_dtTimeTo = null;
            }
        }

        #endregion
        //-----------------------------------------------------------------------------
        // Public
        //-----------------------------------------------------------------------------
        #region Publics

        /// <summary>
        /// Gets the allowable range of the filter.
        /// </summary>
        public TimeSpan AllowableRange
        {
            get { return MaximumOffset.Subtract(MinimumOffset); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether the filter can be deactivated.
        /// </summary>
        public bool CanDeactivate
        {
            get { return (bool)GetValue(CanDeactivateProperty); }
            set { SetValue(CanDeactivateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that determines whether a partial absolute date is allowed.
        /// </summary>
        public bool CanPartialAbsolute
        {
            get { return (bool)GetValue(CanPartialAbsoluteProperty); }
            set { SetValue(CanPartialAbsoluteProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the time range is relative (vs. absolute).
        /// </summary>
        public DateTimeRangeType CurrentTimeRangeType
        {
            get { return (DateTimeRangeType)GetValue(CurrentTimeRangeTypeProperty); }
            set { SetValue(CurrentTimeRangeTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the initial offset.
        /// </summary>
        public TimeSpan InitialOffset
        {
            get { return (TimeSpan)GetValue(InitialOffsetProperty); }
            set { SetValue(InitialOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether we are dealing with day range.
        /// </summary>
        public bool IsDayRange
        {
            get { return (bool)GetValue(IsDayRangeProperty); }
            set { SetValue(IsDayRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether 'From' should be used in the range.
        /// </summary>
        public bool IsFrom
        {
            get { return (bool)GetValue(IsFromProperty); }
            set { SetValue(IsFromProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the clock part of 'From' should be used in the range.
        /// </summary>
        public bool IsFromTimeSet
        {
            get { return (bool)GetValue(IsFromTimeSetProperty); }
            set { SetValue(IsFromTimeSetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether 'To' should be used in the range.
        /// </summary>
        public bool IsTo
        {
            get { return (bool)GetValue(IsToProperty); }
            set { SetValue(IsToProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the clock part of 'To' should be used in the range.
        /// </summary>
        public bool IsToTimeSet
        {
            get { return (bool)GetValue(IsToTimeSetProperty); }
            set { SetValue(IsToTimeSetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the date time range is valid.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the date time range is within range.
        /// </summary>
        public bool IsWithinRange
        {
            get { return (bool)GetValue(IsWithinRangeProperty); }
            set { SetValue(IsWithinRangeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the date time is in the future.
        /// </summary>
        public bool IsDateTimeInFuture
        {
            get { return (bool)GetValue(IsDateTimeInFutureProperty); }
            set { SetValue(IsDateTimeInFutureProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the relative time range label.
        /// </summary>
        public string RelativeTimeRangeLabel
        {
            get { return (string)GetValue(RelativeTimeRangeLabelProperty); }
            set { SetValue(RelativeTimeRangeLabelProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the maximum offset.
        /// </summary>
        public TimeSpan MaximumOffset
        {
            get { return (TimeSpan)GetValue(MaximumOffsetProperty); }
            set { SetValue(MaximumOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the minimum offset.
        /// </summary>
        public TimeSpan MinimumOffset
        {
            get { return (TimeSpan)GetValue(MinimumOffsetProperty); }
            set { SetValue(MinimumOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the quanta.
        /// </summary>
        public int Quanta
        {
            get { return (int)GetValue(QuantaProperty); }
            set { SetValue(QuantaProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the time range spans over multiple days or not.
        /// </summary>
        public bool SpanOverMultipleDays
        {
            get
            {
                bool result = false;

                if (this.CurrentTimeRangeType == DateTimeRangeType.Absolute)
                {
                    if ((IsFrom && IsTo && TimeTo - TimeFrom > new TimeSpan(1, 0, 0, 0))
                        || IsFrom == false || (IsTo == false && (DateTime.Now - TimeFrom) > new TimeSpan(1, 0, 0, 0)))
                    {
                        result = true;
                    }
                }
                else if (this.Quanta > 0)
                {
                    switch (this.TimeUnit)
                    {
                        case RelativeTimeUnit.Year:
                        case RelativeTimeUnit.Month:
                        case RelativeTimeUnit.Week:
                            result = true;
                            break;

                        case RelativeTimeUnit.Day:
                            result = this.Quanta > 1;
                            break;

                        case RelativeTimeUnit.Hour:
                            result = this.Quanta > 24;
                            break;

                        case RelativeTimeUnit.Minute:
                            result = Quanta > 24 * 60;
                            break;

                        case RelativeTimeUnit.Second:
                            result = Quanta > 24 * 60 * 60;
                            break;

                        default:
                            break;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicated the 'From' time.
        /// </summary>
        public DateTime TimeFrom
        {
            get { return (DateTime)GetValue(TimeFromProperty); }
            set { SetValue(TimeFromProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicated the 'To' time.
        /// </summary>
        public DateTime TimeTo
        {
            get { return (DateTime)GetValue(TimeToProperty); }
            set { SetValue(TimeToProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value that indicates the time unit in a relative time range.
        /// </summary>
        public RelativeTimeUnit TimeUnit
        {
            get { return (RelativeTimeUnit)GetValue(TimeUnitProperty); }
            set { SetValue(TimeUnitProperty, value); }
        }

        /// <summary>
        /// The time zone used to display absolute date and time fields.
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            get { return (TimeZoneInfo)GetValue(TimeZoneProperty); }
            set { SetValue(TimeZoneProperty, value); }
        }

        #endregion
        //-----------------------------------------------------------------------------
        // Event receivers
        //-----------------------------------------------------------------------------
        #region Event receivers

        private static void OnPropertyIsDayRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.OnIsDayRangeChanged();
        }

        private static void OnOffsetsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.OnOffsetsChanged();
        }

        private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.OnPropertiesChanged();
        }

        private static void OnPropertyTimeFromChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.OnTimeFromChanged();
        }
        private static void OnPropertyTimeToChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.OnTimeToChanged();
        }

        private static void OnPropertyTimeZoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.OnTimeZoneChanged((TimeZoneInfo)e.OldValue, (TimeZoneInfo)e.NewValue);
        }

        #endregion
        //-----------------------------------------------------------------------------
        // Protected
        //-----------------------------------------------------------------------------
        #region Protected handlers

        /// <summary>
        /// Triggers when 'IsDayRange' has been changed.
        /// </summary>
        protected void OnIsDayRangeChanged()
        {
            InitializeTimeUnitCombo();
        }

        protected void OnOffsetsChanged()
        {
            SetupInitialFromTo();
            InitializeTimeUnitCombo();

            ValidatDateDifference();
        }

        /// <summary>
        /// General method that triggers when a property that might impact this filter has change.
        /// </summary>
        protected void OnPropertiesChanged()
        {
            if (IsLoaded == false)
                return;

            ValidatDateDifference();
            if (CurrentTimeRangeType == DateTimeRangeType.Absolute
                && ((IsFrom && IsTo && (TimeTo <= TimeFrom || IsWithinRange == false))
                   || (CanPartialAbsolute && IsFrom == false && IsTo == false)))
            {
                if (IsValid)
                {
                    IsValid = false;
                    return;
                }
            }
            else
            {
                if (CurrentTimeRangeType != DateTimeRangeType.All)
                {
                    if (IsValid)
                    {
                        if (IsWithinRange == false)
                        {
                            IsValid = false;
                            return;
                        }
                    }
                    else
                    {
                        if (IsWithinRange == true)
                        {
                            IsValid = true;
                            return;
                        }
                    }
                }
            }


            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Triggers when the time zone is changed.
        /// </summary>
        /// <param name="tzOld"></param>
        /// <param name="tzNew"></param>
        protected void OnTimeZoneChanged(TimeZoneInfo tzOld, TimeZoneInfo tzNew)
        {
            if (IsLoaded == false)
            {
                var tmpTo = TimeTo;
                SetCurrentValue(TimeFromProperty, TimeZoneUtil.ToLocalTime(TimeZoneUtil.ToUniversalTime(TimeFrom, tzOld), tzNew));
                SetCurrentValue(TimeToProperty, TimeZoneUtil.ToLocalTime(TimeZoneUtil.ToUniversalTime(tmpTo, tzOld), tzNew));
            }
        }

        private void OnDateFromClosed(object sender, EventArgs e)
        {
            UpdateFromDate(false);
        }

        private void OnDateToClosed(object sender, EventArgs e)
        {
            UpdateToDate(false);
        }

        private void OnIsFromDateSetClick(object sender, RoutedEventArgs e)
        {
            UpdateFromDate(true);
        }

        private void OnIsFromTimeSetClick(object sender, RoutedEventArgs e)
        {
            UpdateFromTime(true);
        }

        private void OnIsToDateSetClick(object sender, RoutedEventArgs e)
        {
            UpdateToDate(true);
        }

        private void OnIsToTimeSetClick(object sender, RoutedEventArgs e)
        {
            UpdateToTime(true);
        }

        private void OnTimeFromChanged()
        {
            OnPropertiesChanged();
        }

        private void OnTimeFromClosed(object sender, EventArgs e)
        {
            UpdateFromTime(false);
        }

        private void OnTimeToChanged()
        {
            OnPropertiesChanged();
        }

        private void OnTimeToClosed(object sender, EventArgs e)
        {
            UpdateToTime(false);
        }

        #endregion

        /// <summary>
        /// Returns the current time range selected.
        /// </summary>
        /// <returns>The date time range.</returns>
        public DataRange<DateTime> GetDateTimeRange()
        {
            if (CurrentTimeRangeType == DateTimeRangeType.Absolute)
            {
                var typeFrom = FieldRangeType.InclusiveLowerBound;
                var typeTo = FieldRangeType.InclusiveUpperBound;

                if (this.IsFrom == false)
                    typeFrom = FieldRangeType.Open;

                if (this.IsTo == false)
                    typeTo = FieldRangeType.Open;

                return new DataRange<DateTime>(this.TimeFrom, typeFrom, this.TimeTo, typeTo);
            }

            if (CurrentTimeRangeType == DateTimeRangeType.Relative)
            {
                var nowUtc = DateTime.UtcNow;

                if (IsDateTimeInFuture)
                {
                    DateTime toTime = nowUtc.Add(this.TimeUnit, this.Quanta);
                    return new DataRange<DateTime>(nowUtc, FieldRangeType.InclusiveLowerBound, toTime, FieldRangeType.ExclusiveUpperBound);
                }

                DateTime fromTime = nowUtc.Substract(this.TimeUnit, this.Quanta);
                return new DataRange<DateTime>(fromTime, FieldRangeType.InclusiveLowerBound, nowUtc, FieldRangeType.ExclusiveUpperBound);
            }


            return new DataRange<DateTime>(DateTime.UtcNow, FieldRangeType.Open, DateTime.UtcNow, FieldRangeType.Open);
        }

        /// <summary>
        /// Resets the filter to its initial state.
        /// </summary>
        public void Reset()
        {
            SetCurrentValue(CurrentTimeRangeTypeProperty, CanDeactivate ? DateTimeRangeType.All : DateTimeRangeType.Relative);
            SetCurrentValue(IsFromProperty, true);
            SetCurrentValue(IsToProperty, true);
            SetCurrentValue(QuantaProperty, 1);
            SetCurrentValue(TimeUnitProperty, RelativeTimeUnit.Day);

            SetupInitialFromTo();
        }

        //-----------------------------------------------------------------------------
        // Private
        //-----------------------------------------------------------------------------
        #region Private members

        private void IsDateTimeInFuturePropertyChanged()
        {
            RelativeTimeRangeLabel = IsDateTimeInFuture
                ? TLanguage.GetString(10344)
                : TLanguage.GetString(936);
        }

        private static void IsDateTimeInFuturePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as DateTimeRangePicker;
            if (ctl != null)
                ctl.IsDateTimeInFuturePropertyChanged();
        }

        private static bool TimeSpanLessOrEqual(TimeSpan t1, TimeSpan t2)
        {
            int result = TimeSpan.Compare(t1, t2);
            return result == -1 || result == 0;
        }

        private void InitializeResources()
        {
            InitializeTimeUnitCombo();
        }

        private void InitializeTimeUnitCombo()
        {
            RelativeTimeUnit currentTimeUnit = TimeUnit;

            if (MinimumOffset == TimeSpan.Zero && !IsDayRange)
            {
                m_comboTimeUnit.ItemsSource = Enum.GetValues(typeof(RelativeTimeUnit));
            }
            else
            {
                var values = new System.Collections.Generic.List<RelativeTimeUnit>();
                values.Add(RelativeTimeUnit.Year);
                values.Add(RelativeTimeUnit.Month);
                values.Add(RelativeTimeUnit.Week);
                values.Add(RelativeTimeUnit.Day);
                if (!IsDayRange)
                {
                    if (MinimumOffset < new TimeSpan(1, 0, 0, 0))
                        values.Add(RelativeTimeUnit.Hour);
                    if (MinimumOffset < new TimeSpan(0, 1, 0, 0))
                        values.Add(RelativeTimeUnit.Minute);
                    if (MinimumOffset < new TimeSpan(0, 0, 1, 0))
                        values.Add(RelativeTimeUnit.Second);
                }

                m_comboTimeUnit.ItemsSource = values;
            }

            // Preserve the current value.
            SetCurrentValue(TimeUnitProperty, currentTimeUnit);
        }

        private void SetupInitialFromTo()
        {
            DateTime now = DateTime.Now;
            if (!this.IsFromTimeSet)
            {
                DateTime dateFrom = now.Subtract(new TimeSpan(0, 1, 0, 0));

                m_previousTimeFrom = dateFrom.TimeOfDay;
                SetCurrentValue(TimeFromProperty, new DateTime(dateFrom.Year, dateFrom.Month, dateFrom.Day));
            }
            else
            {
                this.SetCurrentValue(TimeFromProperty, now.Subtract(InitialOffset));
            }

            if (!IsToTimeSet)
            {
                m_previousTimeTo = now.TimeOfDay;
                SetCurrentValue(TimeToProperty, new DateTime(now.Year, now.Month, now.Day).AddDays(1).AddMilliseconds(-1));
            }
            else
            {
                this.SetCurrentValue(TimeToProperty, now);
            }
        }

        private void UpdateFromDate(bool isVisible)
        {
            IsFrom = isVisible;
            if (!IsFrom)
            {
                m_previousDateTimeFrom = TimeFrom;
                SetCurrentValue(TimeFromProperty, DateTime.MinValue);
                UpdateFromTime(false);
            }
            else if (null != m_previousDateTimeFrom)
            {
                SetCurrentValue(TimeFromProperty, m_previousDateTimeFrom.Value);
            }
        }

        private void UpdateFromTime(bool isVisible)
        {
            IsFromTimeSet = isVisible;
            if (!IsFromTimeSet)
            {
                m_previousTimeFrom = TimeFrom.TimeOfDay;
                SetCurrentValue(TimeFromProperty, new DateTime(TimeFrom.Year, TimeFrom.Month, TimeFrom.Day));
            }
            else if (null != m_previousTimeFrom)
            {
                SetCurrentValue(TimeFromProperty, new DateTime(
                    TimeFrom.Year, TimeFrom.Month, TimeFrom.Day,
                    m_previousTimeFrom.Value.Hours,
                    m_previousTimeFrom.Value.Minutes,
                    m_previousTimeFrom.Value.Seconds,
                    m_previousTimeFrom.Value.Milliseconds));
            }
        }

        private void UpdateToDate(bool isVisible)
        {
            IsTo = isVisible;
            if (!IsTo)
            {
                m_previousDateTimeTo = TimeTo;
                SetCurrentValue(TimeToProperty, DateTime.MaxValue);
                UpdateToTime(false);
            }
            else if (null != m_previousDateTimeTo)
            {
                IsToTimeSet = IsFromTimeSet;
                SetCurrentValue(TimeToProperty, m_previousDateTimeTo.Value);
            }
        }

        private void UpdateToTime(bool isVisible)
        {
            IsToTimeSet = isVisible;
            if (!IsToTimeSet)
            {
                m_previousTimeTo = TimeTo.TimeOfDay;
                if (TimeTo != DateTime.MaxValue)
                {
                    SetCurrentValue(TimeToProperty, new DateTime(
                        TimeTo.Year, TimeTo.Month, TimeTo.Day).AddDays(1).AddMilliseconds(-1));
                }
            }
            else if (null != m_previousTimeTo)
            {
                SetCurrentValue(TimeToProperty, new DateTime(
                    TimeTo.Year, TimeTo.Month, TimeTo.Day,
                    m_previousTimeTo.Value.Hours,
                    m_previousTimeTo.Value.Minutes,
                    m_previousTimeTo.Value.Seconds,
                    m_previousTimeTo.Value.Milliseconds));
            }
        }

        private void ValidatDateDifference()
        {
            TimeSpan dateDif;
            var value = this.GetDateTimeRange();
            if (value != null)
            {
                dateDif = value.UpperBound.Subtract(value.LowerBound);
            }
            else
            {
                dateDif = this.TimeTo.Subtract(this.TimeFrom);
            }

            var validMin = MinimumOffset == TimeSpan.Zero || TimeSpanLessOrEqual(MinimumOffset, dateDif);
            var validMax = MaximumOffset == TimeSpan.MaxValue || TimeSpanLessOrEqual(dateDif, MaximumOffset);

            IsWithinRange = validMin && validMax;
        }
        #endregion
    }
}
