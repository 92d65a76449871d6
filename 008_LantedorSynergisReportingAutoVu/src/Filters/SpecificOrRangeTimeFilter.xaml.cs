using Lantedor.Platform.Common;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AutoVu.Filters
{
  /// <summary>
  /// A filter allowing the user to select either a whole date span
  /// or use a specific date value.
  /// </summary>
  public partial class SpecificOrRangeTimeFilter : FilterBase
  {
    ////**********************************************************
    /// <summary>
    /// Default value for the <see cref="MinimumOffset"/> property.
    /// </summary>
    public static readonly TimeSpan DefaultMinimumOffset = TimeSpan.Zero;

    ////**********************************************************
    /// <summary>
    /// Default value for the <see cref="MaximumOffset"/> property.
    /// </summary>
    public static readonly TimeSpan DefaultMaximumOffset = TimeSpan.MaxValue;

    ////**********************************************************
    /// <summary>
    /// Default value for the <see cref="InitialOffset"/> property.
    /// </summary>
    public static readonly TimeSpan DefaultInitialOffset = TimeSpan.FromHours(1);

    ////**********************************************************
    /// <summary>
    /// Default value for the <see cref="IsDayFilter"/> property.
    /// </summary>
    public static readonly bool DefaultIsDayFilter = false;

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="MinimumOffset"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MinimumOffsetProperty = DependencyProperty.Register(
      "MinimumOffset",
      typeof(TimeSpan),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(DefaultMinimumOffset));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="MaximumOffset"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MaximumOffsetProperty = DependencyProperty.Register(
      "MaximumOffset",
      typeof(TimeSpan),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(DefaultMaximumOffset));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="InitialOffset"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty InitialOffsetProperty = DependencyProperty.Register(
      "InitialOffset",
      typeof(TimeSpan),
      typeof(SpecificOrRangeTimeFilter),
      new UIPropertyMetadata(DefaultInitialOffset));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsDayFilter"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsDayFilterProperty = DependencyProperty.Register(
      "IsDayFilter",
      typeof(bool),
      typeof(SpecificOrRangeTimeFilter),
      new UIPropertyMetadata(DefaultIsDayFilter));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsSpecific"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSpecificProperty = DependencyProperty.Register(
      "IsSpecific",
      typeof(bool),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(false, OnPropertiesChanged));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsNow"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsNowProperty = DependencyProperty.Register(
      "IsNow",
      typeof(bool),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(true, OnPropertiesChanged));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="SpecificTime"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SpecificTimeProperty = DependencyProperty.Register(
      "SpecificTime",
      typeof(DateTime),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(DateTime.Now, OnPropertiesChanged));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsDateTimeInFuture"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsDateTimeInFutureProperty = DependencyProperty.Register(
      "IsDateTimeInFuture",
      typeof(bool),
      typeof(SpecificOrRangeTimeFilter),
      new UIPropertyMetadata(false));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsFromTimeSet"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsFromTimeSetProperty = DependencyProperty.Register(
      "IsFromTimeSet",
      typeof(bool),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(false, OnTimeSetPropertyChanged));

    ////**********************************************************
    /// <summary>
    /// Identifies the <see cref="IsToTimeSet"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsToTimeSetProperty = DependencyProperty.Register(
      "IsToTimeSet",
      typeof(bool),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(false, OnTimeSetPropertyChanged));


    public static readonly DependencyProperty TimeFilterTypeProperty = DependencyProperty.Register(
      "TimeFilterType",
      typeof(DateTimeRangeType),
      typeof(SpecificOrRangeTimeFilter),
      new PropertyMetadata(DateTimeRangeType.Relative, OnTimeFilterTypePropertyChanged));

    private WarningMode m_warningMode = WarningMode.Warning;

    #region Constructors
    ////**********************************************************
    public SpecificOrRangeTimeFilter()
    {
      InitializeComponent();
      m_picker.PropertyChanged += OnPickerPropertyChanged;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets a value indicating if Time can be set in the future or not.
    /// </summary>
    public bool IsDateTimeInFuture
    {
      get { return (bool)GetValue(IsDateTimeInFutureProperty); }
      set { SetValue(IsDateTimeInFutureProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets the minimum offset relative to the current time.
    /// </summary>
    public TimeSpan MinimumOffset
    {
      get { return (TimeSpan)GetValue(MinimumOffsetProperty); }
      set { SetValue(MinimumOffsetProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets the maximum offset relative to the current time.
    /// </summary>
    public TimeSpan MaximumOffset
    {
      get { return (TimeSpan)GetValue(MaximumOffsetProperty); }
      set { SetValue(MaximumOffsetProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets the initial offset relative to the current time.
    /// </summary>
    public TimeSpan InitialOffset
    {
      get { return (TimeSpan)GetValue(InitialOffsetProperty); }
      set { SetValue(InitialOffsetProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets a value indicating whether the filter operates on date (same day) or on
    /// datetimes (ranges over day).
    /// </summary>
    public bool IsDayFilter
    {
      get { return (bool)GetValue(IsDayFilterProperty); }
      set { SetValue(IsDayFilterProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets a value indicating if the start DateTime is set to a valid value.
    /// </summary>
    public bool IsFromTimeSet
    {
      get { return (bool)GetValue(IsFromTimeSetProperty); }
      set { SetValue(IsFromTimeSetProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this filter is set to specific.
    /// </summary>
    public bool IsSpecific
    {
      get { return (bool)GetValue(IsSpecificProperty); }
      set { SetValue(IsSpecificProperty, value); }
    }

    /// <summary>
    /// Gets or sets the specific time.
    /// </summary>
    public DateTime SpecificTime
    {
      get { return (DateTime)GetValue(SpecificTimeProperty); }
      set { SetValue(SpecificTimeProperty, value); }
    }

    ////**********************************************************
    /// <summary>
    /// Gets or sets a value indicating if the end DateTime is set to a valid value.
    /// </summary>
    public bool IsToTimeSet
    {
      get { return (bool)GetValue(IsToTimeSetProperty); }
      set { SetValue(IsToTimeSetProperty, value); }
    }

    public bool IsNow
    {
      get { return (bool)GetValue(IsNowProperty); }
      set { SetValue(IsNowProperty, value); }
    }

    public DateTimeRangeType TimeFilterType
    {
      get { return (DateTimeRangeType)GetValue(TimeFilterTypeProperty); }
      set { SetValue(TimeFilterTypeProperty, value); }
    }
    #endregion

    #region Public

    ////**********************************************************
    /// <summary>
    /// Reset filter contents without triggering a ValueChanged event.
    /// </summary>
    public override void Reset()
    {
      m_picker.Reset();
    }

    #endregion

    #region Protected Methods

    ////**********************************************************
    /// <summary>
    /// Initializes the value of the filter with whatever operations are needed.
    /// </summary>
    protected override void InitializeValue()
    {
      if (Workspace != null)
      {
        m_picker.CanDeactivate = Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact;

        // Get the time zone service
        m_tzService = Workspace.Services.Get<Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService>();
        if (m_tzService != null)
        {
          // Get the time zone to use from the service
          m_picker.TimeZone = m_tzService.TimeZone;

          // Get notified if the time zone changes so we can update
          m_tzService.Modified += OnTimeZoneService_Modified;
        }
      }

      if (Value is SpecificOrRangeTimeCriteria)
      {
        SpecificOrRangeTimeCriteria criteria = new SpecificOrRangeTimeCriteria((SpecificOrRangeTimeCriteria)Value);

        IsSpecific = criteria.IsSpecificTime;

        if (criteria.TimeRange != null)
        {
          Lantedor.Platform.Windows.Controls.Filters.DateTimeCriteria tempRange = criteria.TimeRange;

          if (tempRange.IsAbsolute)
          {
            m_picker.CurrentTimeRangeType = DateTimeRangeType.Absolute;
            if (tempRange.IsAbsolute)
            {
              m_picker.IsFrom = tempRange.IsFrom;
              m_picker.IsTo = tempRange.IsTo;
              m_picker.TimeFrom = tempRange.FromTime;
              m_picker.TimeTo = tempRange.ToTime;
              m_picker.IsFromTimeSet = tempRange.IsFromTimeSet;
              m_picker.IsToTimeSet = tempRange.IsToTimeSet;
            }
          }
          else
          {
            m_picker.CurrentTimeRangeType = DateTimeRangeType.Relative;
            m_picker.Quanta = tempRange.Quanta;
            m_picker.TimeUnit = tempRange.TimeUnit;
          }
        }

        if (criteria.SpecificTime != null)
        {
          SpecificTimeCriteria tempRange = criteria.SpecificTime;
          SpecificTime = tempRange.SpecificTime;
          IsNow = tempRange.IsNow;
        }
      }

      IsStateValid = true;
    }

    ////**********************************************************
    /// <summary>
    /// Updates the <see cref="FilterBase.Value"/> member
    /// based on the controls state.
    /// </summary>
    protected override void RefreshValue()
    {
      base.RefreshValue();

      Lantedor.Platform.Windows.Controls.Filters.DateTimeCriteria value;
      switch (m_picker.CurrentTimeRangeType)
      {
        case DateTimeRangeType.Absolute:
          value = new Lantedor.Platform.Windows.Controls.Filters.DateTimeCriteria(
              m_picker.TimeFrom,
              m_picker.TimeTo,
              m_picker.IsFrom,
              m_picker.IsTo,
              m_picker.IsFromTimeSet,
              m_picker.IsToTimeSet);

          break;

        case DateTimeRangeType.Relative:
          value = new Lantedor.Platform.Windows.Controls.Filters.DateTimeCriteria(
              m_picker.Quanta,
              m_picker.TimeUnit);

          break;

        default:
          value = null;
          break;
      }

      IsStateValid = m_picker.IsValid;

      SpecificOrRangeTimeCriteria criteria = new SpecificOrRangeTimeCriteria();

      criteria.TimeRange = value;
      criteria.SpecificTime = new SpecificTimeCriteria(SpecificTime, IsNow);
      criteria.IsSpecificTime = IsSpecific;
      Value = criteria;

      UpdateSummary();
    }

    ////**********************************************************
    /// <summary>
    /// Checks whether the filter is in a valid state.
    /// </summary>
    protected override void ValidateState()
    {
      if (!IsSpecific)
      {
        IsStateValid = m_picker.IsValid;
      }
      else
      {
        // Check that the dateTime is not in the future since enough data is available for past DateTimes
        var resolvedDate = ((SpecificOrRangeTimeCriteria)Value).SpecificTime.GetSelectedTime(Proxy);
        this.IsStateValid = resolvedDate <= DateTime.UtcNow;
      }
    }

    protected override void UpdateWarnings()
    {
      Warnings.Clear();

      if (IsSpecific == false)
      {
        if (IsApplied == false || ((m_picker.SpanOverMultipleDays == true) && (TimeSpan.Compare(MinimumOffset, TimeSpan.FromDays(1)) != 0) && (TimeSpan.Compare(MinimumOffset, TimeSpan.FromDays(1)) != 1)))
        {
          Warnings.Add(new Synergis.Common.Interfaces.Reporting.Warning(Title, Sentinel.Resources.TLanguage.GetString(3262), m_warningMode));
        }

        if (IsStateValid == false)
        {
          if (m_picker.IsWithinRange == false)
          {
            Warnings.Add(new Synergis.Common.Interfaces.Reporting.Warning(Title, Sentinel.Resources.TLanguage.GetString(4569), m_warningMode));
          }
          else
          {
            Warnings.Add(new Synergis.Common.Interfaces.Reporting.Warning(Title, Sentinel.Resources.TLanguage.GetString(1529), m_warningMode));
          }
        }
      }
      else if (IsStateValid == false)
      {
        Warnings.Add(new Synergis.Common.Interfaces.Reporting.Warning(Title, Sentinel.Resources.TLanguage.GetString(13858), m_warningMode));
      }
    }

    ////**********************************************************
    /// <summary>
    /// Passes additional informations to be use during initialization.
    /// </summary>
    /// <param name="objParams">
    /// A <see cref="DateTimeFilterConfig"/> type and/or a <see cref="WarningMode"/> value. Any other param will be ignored.
    /// </param>
    public override void SetParameters(params object[] objParams)
    {
      if (objParams == null)
      {
        throw new ArgumentNullException();
      }

      foreach (object param in objParams)
      {
        if (param is Type)
        {
          Type type = (Type)param;
          if (type.IsSubclassOf(typeof(DateTimeFilterConfig)))
          {
            DateTimeFilterConfig filterConfig = (DateTimeFilterConfig)Activator.CreateInstance(type);

            if (filterConfig != null)
            {
              MinimumOffset = filterConfig.MinimumOffset;
              MaximumOffset = filterConfig.MaximumOffset;
              InitialOffset = filterConfig.InitialOffset;
              IsDayFilter = filterConfig.IsDayFilter;
              IsDateTimeInFuture = filterConfig.IsDateTimeInFuture;
            }
          }
        }
        else if (param is WarningMode)
        {
          m_warningMode = (WarningMode)param;
        }
      }
    }
    #endregion

    #region Protected Methods

    ////**********************************************************
    /// <summary>
    /// Updates the summary of the filter based on its criteria.
    /// </summary>
    protected override void UpdateSummary()
    {
      if (IsApplied == false || Proxy == null || Value == null)
      {
        Summary = Sentinel.Resources.TLanguage.GetString(5712);
        return;
      }

      Platform.Windows.Controls.Filters.DateTimeCriteria crit = (Value as SpecificOrRangeTimeCriteria)?.TimeRange;
      if (crit == null)
      {
        Summary = null;
        return;
      }

      Synergis.Windows.Data.Criterias.CriteriaSummary summary = Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.IsSecurityCenterCompact ? crit.GetShortSummary(Proxy) : crit.GetSummary(Proxy);

      if (summary.Count > 0)
      {
        Summary = summary.Values.FirstOrDefault();
      }
      else
      {
        Summary = null;
      }
    }

    ////**********************************************************
    /// <summary>
    /// Called when the IsApplied property of the filter changes.
    /// </summary>
    protected override void OnIsAppliedChanged()
    {
      base.OnIsAppliedChanged();
      IsStateValid = m_picker.IsValid;
    }

    #endregion

    #region Private Methods

    ////**********************************************************
    /// <summary>
    /// Called when one of the properties of the picker has changed.
    /// </summary>
    private void OnPickerPropertyChanged(object sender, EventArgs e)
    {
      RefreshValue();
    }

    private static void OnTimeFilterTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SpecificOrRangeTimeFilter filter = d as SpecificOrRangeTimeFilter;

      if (filter != null)
      {
        filter.IsApplied = filter.TimeFilterType != DateTimeRangeType.Unlimited;
      }
    }

    private static void OnPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      SpecificOrRangeTimeFilter filter = d as SpecificOrRangeTimeFilter;

      if (filter != null)
      {
        filter.RefreshValue();
      }
    }

    private static void OnTimeSetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      (d as SpecificOrRangeTimeFilter)?.UpdateSummary();
    }

    /// <summary>
    /// Called when the time zone of the time zone service changes.
    /// </summary>
    private void OnTimeZoneService_Modified(object sender, EventArgs e)
    {
      m_picker.TimeZone = m_tzService.TimeZone;
    }

    ////**********************************************************
    /// <summary>
    /// Clean up any resources being used.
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

    #endregion

    #region Member Variables
    ////**********************************************************

    private Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService m_tzService;
    #endregion
  }

  [XmlRoot]
  public sealed class SpecificOrRangeTimeCriteria : Windows.Data.Criterias.Criteria
  {
    [XmlAttribute]
    public bool IsSpecificTime { get; set; }

    [XmlElement]
    public SpecificTimeCriteria SpecificTime { get; set; }

    [XmlElement]
    public Platform.Windows.Controls.Filters.DateTimeCriteria TimeRange { get; set; }

    public SpecificOrRangeTimeCriteria()
    {
      TimeRange = new Platform.Windows.Controls.Filters.DateTimeCriteria(1, RelativeTimeUnit.Months);
      SpecificTime = new SpecificTimeCriteria();
      IsSpecificTime = false;
    }

    public SpecificOrRangeTimeCriteria(SpecificOrRangeTimeCriteria value)
    {
      TimeRange = value.TimeRange;
      SpecificTime = value.SpecificTime;
      IsSpecificTime = value.IsSpecificTime;
    }

    public override Windows.Data.Criterias.CriteriaSummary GetSummary(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
    {
      if (IsSpecificTime == false)
      {
        return TimeRange.GetSummary(proxy);
      }

      return SpecificTime.GetSummary(proxy);
    }
  }

  /// <summary>
  /// Contains a date time
  /// </summary>
  [XmlRoot]
  public class SpecificTimeCriteria : Windows.Data.Criterias.Criteria
  {
    [XmlAttribute]
    public bool IsNow { get; set; }

    /// <summary>
    /// Gets or sets UTC date time used if user selects Now
    /// The getter returns the last UTC date time used while the user was using the "Now" mode.
    /// This value is reset everytime the setter is called.
    /// </summary>
    [XmlIgnore]
    public DateTime LastNowUtc { get; private set; }

    [XmlAttribute]
    public DateTime SpecificTime { get; set; }

    public SpecificTimeCriteria()
    {
      this.SpecificTime = DateTime.Now;
      this.IsNow = true;
    }

    /// <summary>
    /// Creates a criteria with the given specific time and "Now" mode.
    /// </summary>
    public SpecificTimeCriteria(DateTime value, bool isNow)
    {
      this.SpecificTime = value;
      this.IsNow = isNow;
    }


    /// <summary>
    ///  Outputs the selected time.
    /// </summary>
    /// <remarks>
    ///  If isNow is true, LastNowUtc is updated with the current time to reflect the last time used
    /// </remarks>
    public DateTime GetSelectedTime(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
    {
      if (IsNow)
        return this.LastNowUtc = DateTime.UtcNow;

      TimeZoneInfo userTimeZone = proxy.EntityManager.CurrentUser.SelectedTimeZone;
      if (userTimeZone != null)
      {
        return Lantedor.TimeZone.TimeZoneUtil.ToUniversalTime(this.SpecificTime, userTimeZone);
      }
      else
      {
        // If unable to have the specific time conversion, assume local
        return SpecificTime.ToUniversalTime();
      }
    }

    public override Windows.Data.Criterias.CriteriaSummary GetSummary(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
    {
      return new Windows.Data.Criterias.CriteriaSummary(string.Format(Sentinel.Resources.TLanguage.GetString(13322), IsNow == true ? this.GetLocalNowTimestamp(proxy) : this.SpecificTime));
    }

    /// <summary>
    /// If the specific time is set to "Now", returns the LastNowUtc converted in the selected timezone.
    /// </summary>
    private DateTime GetLocalNowTimestamp(Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy)
    {
      TimeZoneInfo userTimeZone = proxy.EntityManager.CurrentUser.SelectedTimeZone;
      if (userTimeZone != null)
      {
        return Lantedor.TimeZone.TimeZoneUtil.ToLocalTime(this.LastNowUtc, userTimeZone);
      }
      else
      {
        // If unable to have the specific time conversion, assume local
        return LastNowUtc.ToLocalTime();
      }
    }
  }
}
