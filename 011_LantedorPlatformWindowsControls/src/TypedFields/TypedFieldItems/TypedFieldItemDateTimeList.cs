/*
 * Implements a date-time field whose value must come from a fixed list, which is built from
 * strings holding milliseconds. SelectedDateTimeValue is the bindable selection, and each change
 * to it is copied into the base DateTimeValue through SetValue and then OnValueChanged. The
 * coercion hook snaps any value outside a non-empty list to the first entry. ResetToDefaultValue
 * applies the same fallback to a default that does not parse or is not in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    internal class TypedFieldItemDateTimeList : TypedFieldItemDateTime
    {
        #region Private IVars

        /// <summary>
        /// Changes go through the shared TypedFieldItem.OnPropertyValueChanged callback, the same
        /// one the other typed items use.
        /// </summary>
        internal static readonly DependencyProperty DateTimeValueListProperty =
            DependencyProperty.Register("DateTimeValueList", typeof(List<DateTime>), typeof(TypedFieldItemDateTimeList),
            new UIPropertyMetadata(TypedFieldItem.OnPropertyValueChanged));

        /// <summary>
        /// Every change runs OnSelectedDateTimeValueChanged, which copies the selection into the
        /// base value.
        /// </summary>
        internal static readonly DependencyProperty SelectedDateTimeValueProperty =
            DependencyProperty.Register("SelectedDateTimeValue", typeof(DateTime), typeof(TypedFieldItemDateTimeList),
            new PropertyMetadata(default(DateTime), new PropertyChangedCallback(OnPropertySelectedValueChanged)));

        #endregion

        #region Constructors

        public TypedFieldItemDateTimeList(Guid guidValue)
            : base(guidValue)
        {
            HasDefaultValueList = true;
        }

        #endregion

        #region Public Properties & Methods

        internal DateTime SelectedDateTimeValue
        {
            get
            {
                return (DateTime)GetValue(SelectedDateTimeValueProperty);
            }
            set
            {
                SetValue(SelectedDateTimeValueProperty, value);
            }
        }

        internal List<DateTime> DateTimeValueList
        {
            get
            {
                return (List<DateTime>)GetValue(DateTimeValueListProperty);
            }
            set
            {
                SetValue(DateTimeValueListProperty, value);
            }
        }

        #endregion

        #region Protected, Private Methods

        private static void OnPropertySelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TypedFieldItemDateTimeList propertyOwner = d as TypedFieldItemDateTimeList;
            if (propertyOwner != null)
                propertyOwner.OnSelectedDateTimeValueChanged();
        }

        private void OnSelectedDateTimeValueChanged()
        {
            // The comparison skips SetValue and OnValueChanged when the base value already
            // matches, for example when SetValue has already stored the same date.
            if (DateTimeValue != SelectedDateTimeValue)
            {
                SetValue(SelectedDateTimeValue);
                OnValueChanged();
            }
        }

        /// <summary>
        /// Converts a list of strings, each holding a number of milliseconds, into a DateTime list.
        /// </summary>
        /// <param name="values">A list of strings holding milliseconds.</param>
        /// <returns>A list of DateTime objects.</returns>
        private static List<DateTime> ConvertValues(IEnumerable<string> values)
        {
            var ret = new List<DateTime>();
            
            foreach (string val in values)
            {
                // Each string must hold a whole number: Convert.ToInt64 throws FormatException on
                // text such as "abc", and a null entry becomes 0.
                ret.Add(MillisecondsToDateTime(System.Convert.ToInt64(val)));
            }

            return ret;
        }

        /// <summary>
        /// Uses DateTime equality, which compares ticks. With a list [A, B], a proposed C is
        /// coerced to A. A null or empty list lets any DateTime through, and non-DateTime values
        /// pass unchanged.
        /// </summary>
        protected override object OnValueCoerceValue(object baseValue)
        {
            if (DateTimeValueList != null && DateTimeValueList.Count > 0 && baseValue is DateTime)
            {
                if (!DateTimeValueList.Contains((DateTime)baseValue))
                    return DateTimeValueList[0];
            }
            return baseValue;
        }

        #endregion

        #region TypedFieldItem Members

        public override void ResetToDefaultValue()
        {
            base.ResetToDefaultValue();

            // With no default or an empty list, only the base reset applies.
            if (DefaultValue != null && DateTimeValueList != null && DateTimeValueList.Count > 0)
            {
                DateTime value = DateTime.Now;
                bool parsed = true;
                // The default may be a DateTime, a boxed long of milliseconds, or any object whose
                // ToString text parses as a long.
                if (DefaultValue is DateTime)
                    value = (DateTime)DefaultValue;
                else if (DefaultValue is long)
                    value = MillisecondsToDateTime((long)DefaultValue);
                else
                {
                    long longValue;
                    if (long.TryParse(DefaultValue.ToString(), out longValue))
                        value = MillisecondsToDateTime(longValue);
                    else
                        parsed = false;
                }

                // An unparseable default, or one not in the list, falls back to the first entry.
                // The selection is set first, then the base value is set explicitly.
                if (!parsed || !DateTimeValueList.Contains(value))
                {
                    this.SelectedDateTimeValue = DateTimeValueList.First();
                    this.SetValue(this.SelectedDateTimeValue);
                }
            }
        }

        public override void SetValueList(List<string> values)
        {
            // Replaces the whole allowed list. Conversion errors from ConvertValues propagate to
            // the caller.
            DateTimeValueList = ConvertValues(values);
        }

        #endregion
    }
}
