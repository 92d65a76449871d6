/*
 * Holds a DateTime in a dependency property. The property's change callback raises the base
 * ValueChanged, and its coercion is routed to a virtual hook that subclasses may override. Values
 * come in as a DateTime, as milliseconds since 1970 UTC (converted to local time), or from a
 * column key pair, and they go back out through the key pair. When no usable default is set, a
 * reset takes the current local time.
 */
using System;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// TypedFieldItem with a date and time.
    /// </summary>
    internal class TypedFieldItemDateTime : TypedFieldItemValueBase
    {
        /// <summary>
        /// The epoch is in UTC; ToLocalTime after adding the milliseconds shifts the result to the
        /// machine's time zone.
        /// </summary>
        private static readonly DateTime s_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The value stays default(DateTime) until ResetToDefaultValue or SetValue runs;
        /// OnPropertyValueChanged fires on each real change, and the coerce callback dispatches to
        /// the instance's hook.
        /// </summary>
        internal static readonly DependencyProperty DateTimeValueProperty =
            DependencyProperty.Register("DateTimeValue", typeof(DateTime), typeof(TypedFieldItemDateTime),
            new PropertyMetadata(default(DateTime), TypedFieldItem.OnPropertyValueChanged, OnPropertyValueCoerceValue));

        public TypedFieldItemDateTime(Guid guidValue)
            : base(guidValue, CustomFieldType.DateTime)
        {
        }

        internal DateTime DateTimeValue
        {
            get { return (DateTime)GetValue(DateTimeValueProperty); }
            set { SetValue(DateTimeValueProperty, value); }
        }

        public override object Value
        {
            get { return DateTimeValue; }
        }

        /// <summary>
        /// Converts a number of milliseconds since 1970-01-01 (UTC), as custom field values store times, to a local time.
        /// </summary>
        protected static DateTime MillisecondsToDateTime(long milliseconds)
        {
            // For example, 86400000 ms gives 1970-01-02 00:00 UTC, which becomes 1970-01-01 19:00
            // on a machine at UTC−5.
            return s_epoch.AddMilliseconds(milliseconds).ToLocalTime();
        }

        public override void ResetToDefaultValue()
        {
            // This is the fallback when DefaultValue is null or is neither a DateTime, nor a long,
            // nor text holding a whole number.
            DateTime value = DateTime.Now;
            if (DefaultValue is DateTime)
            {
                value = (DateTime)DefaultValue;
            }
            else if (DefaultValue is long)
            {
                value = MillisecondsToDateTime((long)DefaultValue);
            }
            else if (DefaultValue != null && long.TryParse(DefaultValue.ToString(), out long milliseconds))
            {
                // A default stored as text such as "0" parses to 0 ms, which is the epoch shown in
                // local time.
                value = MillisecondsToDateTime(milliseconds);
            }
            // The value goes through SetValue(object), so the chosen default follows the same path
            // as any set and raises ValueChanged if it differs from the current value.
            SetValue(value);
        }

        public override void SetValue(XmlCustomField.ColumnKeyPair keyPair)
        {
            DateTimeValue = keyPair.DateTimeValue;
        }

        public override void SetValue(object value)
        {
            if (value is DateTime)
            {
                DateTimeValue = (DateTime)value;
            }
            else if (value is long)
            {
                DateTimeValue = MillisecondsToDateTime((long)value);
            }
            else
            {
                // Any other type, text and null included, throws; TypedFieldItemHelper converts
                // saved text to the current value's type and skips null before calling this.
                throw new ArgumentOutOfRangeException();
            }
        }

        protected override void GetValue(ref XmlCustomField.ColumnKeyPair keyPair)
        {
            keyPair.DateTimeValue = DateTimeValue;
        }

        /// <summary>
        /// Allow sub-classes to change the property value
        /// </summary>
        protected virtual object OnValueCoerceValue(object baseValue)
        {
            return baseValue;
        }

        private static object OnPropertyValueCoerceValue(DependencyObject d, object baseValue)
        {
            var propertyOwner = d as TypedFieldItemDateTime;
            // A sender of another type keeps the base value unchanged.
            return propertyOwner != null ? propertyOwner.OnValueCoerceValue(baseValue) : baseValue;
        }
    }
}
