/*
 * A WPF filter control that wraps the m_picker date/time picker and exchanges its state with a
 * DateTimeCriteria held in Value. InitializeValue copies an existing criteria into the picker and
 * connects the time zone service. After that, each picker change runs RefreshValue, which rebuilds
 * Value, updates IsStateValid and refreshes the summary text. UpdateWarnings reads the picker's
 * range state and the configured offsets. SetParameters applies settings from a filter config type
 * or a warning mode, and Dispose detaches the picker and time zone handlers.
 */
using System;
using System.Linq;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace;
using System.Windows;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Criterias;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Interaction logic for DateTimeFilter.xaml
    /// </summary>
    public partial class DateTimeFilter : FilterBase
    {
        /// <summary>
        /// Defaults for the offset and day-filter dependency properties below, which SetParameters
        /// can replace from a DateTimeFilterConfig subclass.
        /// </summary>
        public static readonly TimeSpan DefaultMinimumOffset = TimeSpan.Zero;
        public static readonly TimeSpan DefaultMaximumOffset = TimeSpan.MaxValue;
        public static readonly TimeSpan DefaultInitialOffset = TimeSpan.FromHours(1);

        public static readonly bool DefaultIsDayFilter = false;

        public static readonly DependencyProperty MinimumOffsetProperty = DependencyProperty.Register("MinimumOffset",
            typeof(TimeSpan),
            typeof(DateTimeFilter),
            new PropertyMetadata(DefaultMinimumOffset));

        public static readonly DependencyProperty MaximumOffsetProperty = DependencyProperty.Register("MaximumOffset",
            typeof(TimeSpan),
            typeof(DateTimeFilter),
            new PropertyMetadata(DefaultMaximumOffset));
        
        public static readonly DependencyProperty InitialOffsetProperty = DependencyProperty.Register("InitialOffset",
            typeof(TimeSpan),
            typeof(DateTimeFilter),
            new UIPropertyMetadata(DefaultInitialOffset));
        
        public static readonly DependencyProperty IsDayFilterProperty = DependencyProperty.Register("IsDayFilter",
            typeof(bool),
            typeof(DateTimeFilter),
            new UIPropertyMetadata(DefaultIsDayFilter));

        public static readonly DependencyProperty IsDateTimeInFutureProperty = DependencyProperty.Register("IsDateTimeInFuture",
            typeof(bool),
            typeof(DateTimeFilter),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Changing either time-set flag rebuilds the summary, because GetShortSummary formats
        /// clock times according to these flags.
        /// </summary>
        public static readonly DependencyProperty IsFromTimeSetProperty =
            DependencyProperty.Register("IsFromTimeSet", typeof(bool), typeof(DateTimeFilter),
                new PropertyMetadata(false, OnTimeSetPropertyChanged));

        public static readonly DependencyProperty IsToTimeSetProperty =
            DependencyProperty.Register("IsToTimeSet", typeof(bool), typeof(DateTimeFilter),
                new PropertyMetadata(false, OnTimeSetPropertyChanged));


        /// <summary>
        /// The filter starts in relative mode. Switching to Disabled un-applies it through
        /// OnTimeFilterTypePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty TimeFilterTypeProperty = DependencyProperty.Register("TimeFilterType",
            typeof(DateTimeRangeType),
            typeof(DateTimeFilter),
            new PropertyMetadata(DateTimeRangeType.Relative, OnTimeFilterTypePropertyChanged));


        /// <summary>
        /// Keeps IsApplied in step with the mode: every mode except Disabled marks the filter as
        /// applied.
        /// </summary>
        private static void OnTimeFilterTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeFilter t = d as DateTimeFilter;

            if (t != null)
            {
                t.IsApplied = t.TimeFilterType != DateTimeRangeType.Disabled;
            }
        }

        public bool IsDateTimeInFuture
        {
            get
            {
                return (bool)GetValue(IsDateTimeInFutureProperty);
            }
            set
            {
                SetValue(IsDateTimeInFutureProperty, value);
            }
        }
        public TimeSpan MinimumOffset
        {
            get
            {
                return (TimeSpan)GetValue(MinimumOffsetProperty);
            }
            set
            {
                SetValue(MinimumOffsetProperty, value);
            }
        }

        public TimeSpan MaximumOffset
        {
            get
            {
                return (TimeSpan)GetValue(MaximumOffsetProperty);
            }
            set
            {
                SetValue(MaximumOffsetProperty, value);
            }
        }

        public TimeSpan InitialOffset
        {
            get
            {
                return (TimeSpan)GetValue(InitialOffsetProperty);
            }
            set
            {
                SetValue(InitialOffsetProperty, value);
            }
        }

        public bool IsDayFilter
        {
            get
            {
                return (bool)GetValue(IsDayFilterProperty);
            }
            set
            {
                SetValue(IsDayFilterProperty, value);
            }
        }

        public bool IsFromTimeSet
        {
            get
            {
                return (bool)GetValue(IsFromTimeSetProperty);
            }
            set
            {
                SetValue(IsFromTimeSetProperty, value);
            }
        }

        public bool IsToTimeSet
        {
            get
            {
                return (bool)GetValue(IsToTimeSetProperty);
            }
            set
            {
                SetValue(IsToTimeSetProperty, value);
            }
        }

        public DateTimeRangeType TimeFilterType
        {
            get
            {
                return (DateTimeRangeType)GetValue(TimeFilterTypeProperty);
            }

            set
            {
                SetValue(TimeFilterTypeProperty, value);
            }
        }

        /// <summary>
        /// Severity used for most warnings; it starts at Error and can be changed through
        /// SetParameters.
        /// </summary>
        private Lantedor.Synergis.Common.Interfaces.Reporting.WarningMode m_warningMode = Lantedor.Synergis.Common.Interfaces.Reporting.WarningMode.Error;
        /// <summary>
        /// Kept so Dispose can unsubscribe from Modified.
        /// </summary>
        private Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService m_tzService;

        /// <summary>
        /// Each picker change goes through OnPickerPropertyChanged to RefreshValue, so Value
        /// follows the picker.
        /// </summary>
        public DateTimeFilter()
        {
            InitializeComponent();
            m_picker.PropertyChanged += new EventHandler(OnPickerPropertyChanged);
        }

        public override void Reset()
        {
            m_picker.Reset();
        }

        /// <summary>
        /// Runs the Workspace setup first, so the picker has its time zone before any absolute
        /// times are loaded into it. Deactivation is allowed only when the compact feature flag is
        /// set.
        /// </summary>
        protected override void InitializeValue()
        {
            if (Workspace != null)
            {
                m_picker.CanDeactivate = FeatureAvailabilityManager.IsSecurityCenterCompact;

                m_tzService = Workspace.Services.Get<ITimeZoneService>();
                if (m_tzService != null)
                {
                    m_picker.TimeZone = m_tzService.TimeZone;
                    m_tzService.Modified += OnTimeZoneService_Modified;
                }
            }

            // Only a DateTimeCriteria is loaded into the picker; any other Value leaves the picker
            // untouched.
            if(Value is DateTimeCriteria)
            {
		        var value = ((DateTimeCriteria)Value);

                if(value.IsAbsolute)
                {
                    m_picker.CurrentTimeRangeType = DateTimeRangeType.Absolute;

                    // Update UI
                    if (value.IsAbsolute)
                    {
                        m_picker.IsFrom = value.IsFrom;
                        m_picker.IsTo = value.IsTo;
                        m_picker.TimeFrom = value.FromTime;
                        m_picker.TimeTo = value.ToTime;
                        m_picker.IsFromTimeSet = value.IsFromTimeSet;
                        m_picker.IsToTimeSet = value.IsToTimeSet;
                    }
                }
                else
                {
                    m_picker.CurrentTimeRangeType = DateTimeRangeType.Relative;
                    m_picker.Quanta = value.Quanta;
                    m_picker.TimeUnit = value.TimeUnit;
                }

            }
            // The loaded state is treated as valid without consulting the picker; the next
            // RefreshValue replaces this with m_picker.IsValid.
            IsStateValid = true;
        }


        /// <summary>
        /// Builds a new criteria from the picker's current mode. Any mode other than Absolute or
        /// Relative, such as Disabled, clears Value to null.
        /// </summary>
        protected override void RefreshValue()
        {
            base.RefreshValue();
            DateTimeCriteria criteria;

		    if(m_picker.CurrentTimeRangeType == DateTimeRangeType.Absolute)
			{
                // The time-set flags come from this control's dependency properties, not from
                // m_picker, although InitializeValue writes them into the picker.
                criteria = new DateTimeCriteria(m_picker.TimeFrom, m_picker.TimeTo, m_picker.IsFrom, m_picker.IsTo, IsFromTimeSet, IsToTimeSet);
			}
		    else if(m_picker.CurrentTimeRangeType == DateTimeRangeType.Relative)
			{
                criteria = new DateTimeCriteria(m_picker.Quanta, m_picker.TimeUnit);
			}
		    else
		    {
			    criteria = null;
		    }

            // Validity is set before Value so that code reacting to the new Value sees the
            // matching state.
            IsStateValid = m_picker.IsValid;
            Value = criteria;

            UpdateSummary();
        }

        /// <summary>
        /// Rebuilds the list from scratch on each call. For example, an unapplied filter always
        /// gets resource 3262 at m_warningMode severity, and an invalid state adds one more
        /// warning.
        /// </summary>
        protected override void UpdateWarnings()
        {
            Warnings.Clear();
            
            // TimeSpan.Compare returns -1 only when MinimumOffset is shorter than one day, so with
            // the zero default this is true.
            bool isTimeDefinitionEqualOrHigherThanMinimumOffset = (TimeSpan.Compare(MinimumOffset, TimeSpan.FromDays(1)) == -1);

            // Resource 3262 is added when the filter is off, or when the picker's range crosses a
            // day boundary while MinimumOffset is under a day.
            if (!IsApplied || (m_picker.SpanOverMultipleDays && isTimeDefinitionEqualOrHigherThanMinimumOffset))
            {
                Warnings.Add(new Warning(Title, TLanguage.GetString(3262), m_warningMode));
            }


            if (!IsStateValid)
            {
                // An out-of-range picker gets resource 4569 with the Warning constructor's default
                // severity; any other invalid state gets resource 1529 at m_warningMode.
                if (!m_picker.IsWithinRange)
                {
                    Warnings.Add(new Warning(Title, TLanguage.GetString(4569)));
                }
                else
                {
                    Warnings.Add(new Warning(Title, TLanguage.GetString(1529), m_warningMode));
                }
            }
        }
        
        /// <summary>
        /// Parameters are handled in order, so a later config type or WarningMode overrides an
        /// earlier one. Values of other types are ignored, and a null array throws.
        /// </summary>
        public override void SetParameters(params object[] objParams)
        {
            if (objParams == null)
                throw new ArgumentNullException();

            foreach (var param in objParams)
            {
                if (param is Type)
                {
                    var newConfigItem = (Type)param;

                    // IsSubclassOf excludes DateTimeFilterConfig itself, so only derived types are
                    // applied. Activator.CreateInstance needs a public parameterless constructor
                    // and throws otherwise.
                    if (newConfigItem.IsSubclassOf(typeof(DateTimeFilterConfig)))
                    {
                        var remote = (DateTimeFilterConfig)Activator.CreateInstance(newConfigItem);

                        if (remote != null)
                        {
                            MinimumOffset = remote.MinimumOffset;
                            MaximumOffset = remote.MaximumOffset;
                            InitialOffset = remote.InitialOffset;
                            IsDayFilter = remote.IsDayFilter;
                            IsDateTimeInFuture = remote.IsDateTimeInFuture;
                        }

                    }
                }
                else if (param is WarningMode)
                {
                    m_warningMode = (WarningMode)param;
                }
            }
        }

        /// <summary>
        /// Resource 5712 is shown when the filter is off, has no Proxy, or has no Value. A
        /// non-criteria Value or an empty summary clears the text.
        /// </summary>
        protected override void UpdateSummary()
        {
            if (!IsApplied || Proxy == null || Value == null)
            {
                Summary = TLanguage.GetString(5712);
                return;
            }

            var criteria = Value as DateTimeCriteria;
            if (criteria == null)
            {
                Summary = null;
                return;
            }

            // The compact feature flag selects the short, relative-date wording over the long
            // form; only the first value of the summary is displayed.
            CriteriaSummary summary = FeatureAvailabilityManager.IsSecurityCenterCompact ? criteria.GetShortSummary(Proxy) : criteria.GetSummary(Proxy);

            if (summary.Count <= 0)
            {
                Summary = null;
                return;
            }
            Summary = summary.Values.FirstOrDefault();
        }

        /// <summary>
        /// Validity is re-read from the picker when the applied state toggles, since
        /// InitializeValue may have forced it to true.
        /// </summary>
        protected override void OnIsAppliedChanged()
        {
            base.OnIsAppliedChanged();
            IsStateValid = m_picker.IsValid;
        }

        private void OnPickerPropertyChanged(object sender, System.EventArgs e)
        {
            RefreshValue();
        }

        private static void OnTimeSetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeFilter t = d as DateTimeFilter;

            if (t != null)
            {
                t.UpdateSummary();
            }
        }

        /// <summary>
        /// Pushes the service's new time zone into the picker so its displayed times follow the
        /// user setting.
        /// </summary>
        private void OnTimeZoneService_Modified(object sender, EventArgs e)
        {
            m_picker.TimeZone = m_tzService.TimeZone;
        }

        /// <summary>
        /// Handlers are detached before the picker is disposed, and both fields are nulled so a
        /// second Dispose call skips this cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (m_picker != null)
                {
                    m_picker.PropertyChanged -= OnPickerPropertyChanged;
                    m_picker.Dispose();
                    m_picker = null;
                }

                if (m_tzService != null)
                {
                    m_tzService.Modified -= OnTimeZoneService_Modified;
                    m_tzService = null;
                }
            }
        }
    }
}
