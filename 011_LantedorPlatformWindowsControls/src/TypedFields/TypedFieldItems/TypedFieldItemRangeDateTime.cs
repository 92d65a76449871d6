/*
 * Models a date-time range filter that has two interchangeable forms. The relative form means "the
 * last N time units up to now", and the absolute form means optional From and To instants. The
 * item owns one search object of each kind for its whole life, and m_currentSearchData points to
 * whichever one IsAbsolute selects. Both search objects raise DateSearchValueChanged when any
 * property with a change callback changes, and the item turns that into its own value-changed
 * notification. ToTypedFieldRange builds a new CustomFieldRange<DateTime> for the item's Guid and
 * lets the selected search fill in its bounds. IsAbsoluteToDateTimeRangeTypeConverter maps the
 * flag to and from DateTimeRangeType for binding.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Utils;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// Two-way mapping between the IsAbsolute flag and DateTimeRangeType.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(DateTimeRangeType))]
    public class IsAbsoluteToDateTimeRangeTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return (bool)value ? DateTimeRangeType.Absolute : DateTimeRangeType.Relative;
            }
            // Any input that is not a bool, null included, falls back to Absolute.
            return DateTimeRangeType.Absolute;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTimeRangeType)
            {
                // Any enum value other than Absolute maps back to false, which means relative.
                return (DateTimeRangeType) value == DateTimeRangeType.Absolute;
            }
            // Input that is not a DateTimeRangeType maps back to true, which means absolute.
            return true;
        }
    }

    /// <summary>
    /// IsAbsolute is inherited from TypedFieldItemRangeBase, and this class overrides its hook to
    /// switch the current search.
    /// </summary>
    public sealed class TypedFieldItemRangeDateTime : TypedFieldItemRangeBase
    {
        #region Private fields
        
        /// <summary>
        /// Always refers to m_relativeDate or m_absoluteDate; it is never a separate object.
        /// </summary>
        private DateSearchBase m_currentSearchData;
        private RelativeDateSearch m_relativeDate;
        private AbsoluteDateSearch m_absoluteDate;

        #endregion

        #region Public properties

        #region public property RelativeDate

        /// <summary>
        /// Returns the same instance for the item's lifetime, so bindings to its properties stay
        /// valid across switches between the two forms.
        /// </summary>
        public RelativeDateSearch RelativeDate
        {
            get
            {
                return m_relativeDate;
            }
        }
        #endregion public property RelativeDate

        #region public property AbsoluteDate

        public AbsoluteDateSearch AbsoluteDate
        {
            get
            {
                return m_absoluteDate;
            }
        }
        #endregion public property AbsoluteDate

        /// <summary>
        /// For this class, no value will never be returned because when user need to get value, it must call ToTypedFieldRange()
        /// </summary>
        public override object Value
        {
            // Always null; the range is read through ToTypedFieldRange instead.
            get
            {
                return null;
            }
        }

        #endregion

        #region Constructor
        
        /// <summary>
        /// Constructor
        /// </summary>
        public TypedFieldItemRangeDateTime(Guid guidValue) : base(guidValue, CustomFieldType.DateTime)
        {
            // Both search objects must exist before OnIsAbsoluteChanged runs, because it reads
            // them to pick the current one.
            m_relativeDate = new RelativeDateSearch();
            m_absoluteDate = new AbsoluteDateSearch();
                
            // IsAbsolute still has its default of false here, so the relative search starts as
            // current. A value-changed notification is raised during construction.
            OnIsAbsoluteChanged(); 

            // The item subscribes to both objects, so an edit to the inactive search also raises a
            // value-changed notification.
            m_relativeDate.DateSearchValueChanged += InternalDateSearchValueChanged;
            m_absoluteDate.DateSearchValueChanged += InternalDateSearchValueChanged;
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Reset all internal property (for both include object)
        /// </summary>
        public override void ResetToDefaultValue()
        {
            // Each reset goes through the property setters, so it raises DateSearchValueChanged
            // for every property whose value actually differs.
            RelativeDate.ResetToDefaultValue();
            AbsoluteDate.ResetToDefaultValue();

            // IsAbsolute is not touched here. m_currentSearchData follows IsAbsolute again only
            // when that flag next changes.
            m_currentSearchData = RelativeDate;
        }

        
        /// <summary>
        /// Returns null only when no search is selected. Otherwise the selected search fills in a
        /// new range tagged with this item's GuidValue.
        /// </summary>
        public override ITypedFieldRange ToTypedFieldRange()
        {
            ITypedFieldRange typedFieldRange = null;

            if (m_currentSearchData != null)
            {
                // A new range is made on each call, so the bounds from earlier calls never carry
                // over. For the relative form, this also means "now" is taken again each time.
                CustomFieldRange<DateTime> customFieldRangeDateTime = new CustomFieldRange<DateTime>(GuidValue, CustomFieldType.DateTime);

                typedFieldRange = m_currentSearchData.ToTypedFieldRange(customFieldRangeDateTime);
            }

            return typedFieldRange;
        }

        #endregion
        #region Protected methods

        /// <summary>
        /// Reached from the base class's IsAbsolute callback and directly from the constructor.
        /// </summary>
        protected override void OnIsAbsoluteChanged()
        {
            if (IsAbsolute)
            {
                m_currentSearchData = AbsoluteDate;
            }
            else
            {
                m_currentSearchData = RelativeDate;
            }
            
            // Switching forms changes the effective range even though neither search object
            // changed, so the item notifies on its own.
            OnPropertyValueChanged(this, new DependencyPropertyChangedEventArgs());
        }

        #endregion Protected methods
        #region Private methods

        /// <summary>
        /// Is called from RelativeDateSearch and AbsoluteDateSearch when one or more property has changed
        /// </summary>
        private void InternalDateSearchValueChanged(object sender, EventArgs e)
        {
            // The sender is not inspected, so a change in either search raises the same item-level
            // notification.
            OnPropertyValueChanged(this, new DependencyPropertyChangedEventArgs());
        }

        /// <summary>
        /// Detaches the handlers from both search objects and drops the references, but only if
        /// they are still set.
        /// </summary>
        ~TypedFieldItemRangeDateTime() 
        {
            if (m_relativeDate != null)
            {
                m_relativeDate.DateSearchValueChanged -= InternalDateSearchValueChanged;
                m_relativeDate = null;
            }
            if (m_absoluteDate != null)
            {
                m_absoluteDate.DateSearchValueChanged -= InternalDateSearchValueChanged;
                m_absoluteDate = null;
            }
        }

        #endregion Private methods

        #region DateSearchBase

        /// <summary>
        /// Common base for the two search forms. Each form can reset to its defaults and write its
        /// bounds into a range supplied by the item.
        /// </summary>
        public abstract class DateSearchBase : DependencyObject
        {
            #region public event DateSearchValueChanged

            /// <summary>
            /// Raised with a new EventArgs each time, never with EventArgs.Empty.
            /// </summary>
            public event EventHandler<EventArgs> DateSearchValueChanged;

            protected void OnDateSearchValueChanged()
            {
                if (DateSearchValueChanged != null)
                {
                    DateSearchValueChanged(this, new EventArgs());
                }
            }
            #endregion public event DateSearchValueChanged

            #region internal methods
            
            /// <summary>
            /// Reset the state of this object.
            /// </summary>
            internal abstract void ResetToDefaultValue();

            /// <summary>
            /// Gets the ITypedFieldRange. This method will use every properties to make the right TypedFieldRange
            /// </summary>
            internal abstract ITypedFieldRange ToTypedFieldRange(CustomFieldRange<DateTime> emptyCustomFieldRangeDateTime);

            #endregion

            /// <summary>
            /// Is called when one property has changed.
            /// </summary>
            protected static void OnDateSearchPropertyValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
            {
                // Shared as the change callback of every dependency property that should notify.
                // It only forwards to the event on DateSearchBase instances.
                DateSearchBase dateSearchBase = sender as DateSearchBase;

                if (dateSearchBase != null)
                {
                    dateSearchBase.OnDateSearchValueChanged();
                }
            }
        }

        #endregion

        #region RelativeDateSearch
        
        /// <summary>
        /// A relative window that ends now and starts Quanta units of TimeUnit earlier.
        /// </summary>
        public class RelativeDateSearch : DateSearchBase
        {
            /// <summary>
            /// Defaults to 1, so together with the TimeUnit default the window is the last hour.
            /// </summary>
            public static readonly DependencyProperty QuantaProperty =
                DependencyProperty.Register("Quanta", typeof(int), typeof(RelativeDateSearch), new UIPropertyMetadata(QuantaDefault, OnDateSearchPropertyValueChanged));

            /// <summary>
            /// This property represent a value specify from the event log (x) in x DayHourMinute
            /// </summary>
            public int Quanta
            {
                get
                {
                    return (int)GetValue(QuantaProperty);
                }
                set
                {
                    SetValue(QuantaProperty, value);
                }
            }

            /// <summary>
            /// Defaults to RelativeTimeUnit.Hour.
            /// </summary>
            public static readonly DependencyProperty TimeUnitProperty =
                DependencyProperty.Register("TimeUnit", typeof(RelativeTimeUnit), typeof(RelativeDateSearch), new UIPropertyMetadata(TimeUnitDefault, OnDateSearchPropertyValueChanged));

            /// <summary>
            /// This property represent a value specify from the event log Select SpecificEvent (x) in x DayHourMinute
            /// </summary>
            public RelativeTimeUnit TimeUnit
            {
                get
                {
                    return (RelativeTimeUnit)GetValue(TimeUnitProperty);
                }
                set
                {
                    SetValue(TimeUnitProperty, value);
                }
            }
            
            private const int QuantaDefault = 1;
            private const RelativeTimeUnit TimeUnitDefault = RelativeTimeUnit.Hour;

            /// <summary>
            /// Set the default value.
            /// </summary>
            internal override void ResetToDefaultValue()
            {
                // Setting both properties can raise DateSearchValueChanged twice, once for each
                // property that differs.
                Quanta = QuantaDefault;
                TimeUnit = TimeUnitDefault;
            }

            /// <summary>
            /// Gets the ITypedFieldRange. This method will use every properties to make the right TypedFieldRange
            /// </summary>
            internal override ITypedFieldRange ToTypedFieldRange(CustomFieldRange<DateTime> customFieldRangeDateTime)
            {
                // The start instant is Quanta times TimeHelper's tick count for one TimeUnit,
                // subtracted from the current UTC time at the moment of the call. For example,
                // Quanta 3 with Hour gives three hours before now. Quanta is not range-checked
                // here, and 0 gives the current instant.
                DateTime absoluteDate = DateTime.UtcNow.Subtract(new TimeSpan(Quanta * TimeHelper.GetTickCountPerTimeUnit(TimeUnit)));
                // Only a lower bound with MoreThanOrEqual is set; the upper bound stays as the new
                // range left it.
                customFieldRangeDateTime.LowerBound = absoluteDate;
                customFieldRangeDateTime.LowerBoundOperator = FieldRangeType.MoreThanOrEqual;

                return customFieldRangeDateTime;
            }
        }

        #endregion

        #region DateOptionAbsolute
        
        /// <summary>
        /// An absolute window whose From and To ends can each be switched on or off.
        /// </summary>
        public class AbsoluteDateSearch : DateSearchBase
        {
            #region Private fields
            
            /// <summary>
            /// Both ends are switched on by default.
            /// </summary>
            private const bool IsFromDefault = true;
            private const bool IsToDefault = true;

            /// <summary>
            /// Computed on each read, but the TimeFrom dependency property's metadata default is
            /// captured once, when the type initializes. ResetToDefaultValue, by contrast, reads a
            /// fresh value. These defaults use local time, while RelativeDateSearch works in UTC.
            /// </summary>
            private static DateTime TimeFromDefault // 1h before Now
            {
                get { return DateTime.Now - new TimeSpan(0, 1, 0, 0); }
            }
            private static DateTime TimeToDefault
            {
                get { return DateTime.Now; }
            }
            #endregion

            #region Public dependency properties

            public static readonly DependencyProperty IsFromProperty =
                DependencyProperty.Register("IsFrom", typeof(bool), typeof(AbsoluteDateSearch), new UIPropertyMetadata(IsFromDefault, OnDateSearchPropertyValueChanged));

            /// <summary>
            /// This property has no change callback, so setting it raises no
            /// DateSearchValueChanged, and ToTypedFieldRange does not read it.
            /// </summary>
            public static readonly DependencyProperty IsFromTimeSetProperty =
                DependencyProperty.Register("IsFromTimeSet", typeof(bool), typeof(AbsoluteDateSearch), new PropertyMetadata(false));
            
            public static readonly DependencyProperty IsToProperty =
                DependencyProperty.Register("IsTo", typeof(bool), typeof(AbsoluteDateSearch), new UIPropertyMetadata(IsToDefault, OnDateSearchPropertyValueChanged));

            /// <summary>
            /// Like IsFromTimeSet, it has no change callback and does not take part in the range.
            /// </summary>
            public static readonly DependencyProperty IsToTimeSetProperty =
                DependencyProperty.Register("IsToTimeSet", typeof(bool), typeof(AbsoluteDateSearch), new PropertyMetadata(false));

            /// <summary>
            /// The metadata default is a fixed local time taken when the type initializes.
            /// </summary>
            public static readonly DependencyProperty TimeFromProperty =
                DependencyProperty.Register("TimeFrom", typeof(DateTime), typeof(AbsoluteDateSearch), new UIPropertyMetadata(TimeFromDefault, OnDateSearchPropertyValueChanged));

            /// <summary>
            /// The metadata default is the local time when the type initializes, not when an
            /// instance is created.
            /// </summary>
            public static readonly DependencyProperty TimeToProperty =
                DependencyProperty.Register("TimeTo", typeof(DateTime), typeof(AbsoluteDateSearch), new UIPropertyMetadata(TimeToDefault, OnDateSearchPropertyValueChanged));

            #endregion

            #region Public properties

            /// <summary>
            /// Determines if the datePicker for From should be shown
            /// </summary>
            public bool IsFrom
            {
                get
                {
                    return (bool)GetValue(IsFromProperty);
                }
                set
                {
                    SetValue(IsFromProperty, value);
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

            /// <summary>
            /// Determines if the datePicker for To should be shown
            /// </summary>
            public bool IsTo
            {
                get
                {
                    return (bool)GetValue(IsToProperty);
                }
                set
                {
                    SetValue(IsToProperty, value);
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

            /// <summary>
            /// Select from value
            /// </summary>
            public DateTime TimeFrom
            {
                get
                {
                    return (DateTime)GetValue(TimeFromProperty);
                }
                set
                {
                    SetValue(TimeFromProperty, value);
                }
            }

            /// <summary>
            /// Select to value
            /// </summary>
            public DateTime TimeTo
            {
                get
                {
                    return (DateTime)GetValue(TimeToProperty);
                }
                set
                {
                    SetValue(TimeToProperty, value);
                }
            }
            #endregion Public properties

            /// <summary>
            /// Set the default value.
            /// </summary>
            internal override void ResetToDefaultValue()
            {
                // IsFromTimeSet and IsToTimeSet are not reset.
                IsFrom = IsFromDefault;
                IsTo = IsToDefault;
                // Reading the default properties here gives the window from one hour before the
                // reset up to the reset moment.
                TimeFrom = TimeFromDefault;
                TimeTo = TimeToDefault;
            }

            /// <summary>
            /// Gets the ITypedFieldRange. This method will use every properties to make the right TypedFieldRange
            /// </summary>
            internal override ITypedFieldRange ToTypedFieldRange(CustomFieldRange<DateTime> customFieldRangeDateTime)
            {
                // There are four cases. With From and To both on, the range is [TimeFrom, TimeTo).
                // With only From on, it is TimeFrom and later. With only To on, it is before
                // TimeTo. With neither on, it is equal to now. The order of TimeFrom and TimeTo is
                // not checked.
                if (IsFrom)
                {
                    customFieldRangeDateTime.LowerBound = TimeFrom;
                    customFieldRangeDateTime.LowerBoundOperator = FieldRangeType.MoreThanOrEqual;

                    if (IsTo)
                    {
                        customFieldRangeDateTime.UpperBound = TimeTo;
                        customFieldRangeDateTime.UpperBoundOperator = FieldRangeType.LessThan;
                    }
                }
                else if (IsTo)
                {
                    // With only To on, the limit is placed in the LowerBound slot with a LessThan
                    // operator, which still means "before TimeTo".
                    customFieldRangeDateTime.LowerBound = TimeTo;
                    customFieldRangeDateTime.LowerBoundOperator = FieldRangeType.LessThan;
                }
                else
                {
                    // The local time at the moment of the call is used, with an Equal operator.
                    customFieldRangeDateTime.LowerBound = DateTime.Now;
                    customFieldRangeDateTime.LowerBoundOperator = FieldRangeType.Equal;                    
                }
               
                return customFieldRangeDateTime;
            }
        }
        
        #endregion        
    }
}
