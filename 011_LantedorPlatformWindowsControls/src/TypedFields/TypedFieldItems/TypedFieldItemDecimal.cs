/*
 * Implements a decimal custom field, held as a double. The value is also exposed as editable text,
 * which is kept in sync with the double. Setting DoubleValueText runs a coercion that parses the
 * text in the current culture, updates DoubleValue when it succeeds and sets IsValid either way.
 * The IDataErrorInfo indexer reports text that cannot be parsed and copies either the error or the
 * text into TooltipText. TypedFieldItemDecimalList narrows DoubleValue to a list of allowed
 * doubles through the virtual OnValueCoerceValue hook.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    internal class TypedFieldItemDecimal : TypedFieldItemValueBase, IDataErrorInfo
    {
        #region Private IVars

        /// <summary>
        /// Coercion goes through OnPropertyValueCoerceValue, which lets TypedFieldItemDecimalList
        /// restrict values.
        /// </summary>
        internal static readonly DependencyProperty DoubleValueProperty =
            DependencyProperty.Register("DoubleValue", typeof(double), typeof(TypedFieldItemDecimal),
            new PropertyMetadata(0d, TypedFieldItem.OnPropertyValueChanged, OnPropertyValueCoerceValue));

        /// <summary>
        /// The coerce callback also acts as the parser, so every assignment of text tries to update
        /// DoubleValue.
        /// </summary>
        internal static readonly DependencyProperty DoubleValueTextProperty =
            DependencyProperty.Register("DoubleValueText", typeof(string), typeof(TypedFieldItemDecimal),
            new PropertyMetadata(string.Empty, TypedFieldItem.OnPropertyValueChanged, OnDoubleValueTextCoerceValue));

        /// <summary>
        /// Written by the IDataErrorInfo indexer as a side effect each time validation queries it.
        /// </summary>
        internal static readonly DependencyProperty TooltipTextProperty =
            DependencyProperty.Register("TooltipText", typeof(string), typeof(TypedFieldItemDecimal),
            new PropertyMetadata(string.Empty));

        #endregion

        #region Constructors

        public TypedFieldItemDecimal(Guid guidValue)
            : base(guidValue, CustomFieldType.Decimal)
        {
        }

        #endregion

        #region Public Properties & Methods

        internal string DoubleValueText
        {
            get
            {
                return (string)(GetValue(DoubleValueTextProperty));
            }

            set
            {
                SetValue(DoubleValueTextProperty, value);
            }
        }

        internal string TooltipText
        {
            get
            {
                return (string)(GetValue(TooltipTextProperty));
            }

            set
            {
                SetValue(TooltipTextProperty, value);
            }
        }

        internal double DoubleValue
        {
            get
            {
                return (double)(GetValue(DoubleValueProperty));
            }

            set
            {
                SetValue(DoubleValueProperty, value);
            }
        }

        #endregion

        #region TypedFieldItem Members

        /// <summary>
        /// This function is to be overloaded by subclass. Reset to default value as 
        /// specified by the value constraints.
        /// </summary>
        public override void ResetToDefaultValue()
        {
            // 0 is used when there is no default or the default cannot be parsed.
            double val = 0;
            if (DefaultValue != null)
            {
                if (DefaultValue is double)
                {
                    val = (double)DefaultValue;
                }
                else if(double.TryParse(DefaultValue.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out val))
                {
                    val = System.Convert.ToDouble(DefaultValue, CultureInfo.InvariantCulture);
                }
            }
            // Goes through SetValue(object), so both the double and its text are updated.
            this.SetValue(val);
        }

        public override void SetValue(XmlCustomField.ColumnKeyPair keyPair)
        {
            DoubleValue = keyPair.DoubleValue;
            // The text is formatted in the current culture, so it parses back to the same number
            // in OnDoubleValueTextCoerced.
            DoubleValueText = System.Convert.ToString(keyPair.DoubleValue, CultureInfo.CurrentCulture.NumberFormat);
        }

        public override void SetValue(object value)
        {
            if (value is double)
            {
                DoubleValue = ((double)value);
                DoubleValueText = System.Convert.ToString(value, CultureInfo.CurrentCulture.NumberFormat);
            }
            else
            {
                // Only a boxed double is accepted. A boxed int, a string or null throws.
                throw new ArgumentOutOfRangeException();
            }
        }

        protected override void GetValue(ref XmlCustomField.ColumnKeyPair keyPair)
        {
            keyPair.DoubleValue = DoubleValue;
        }

        #endregion

        #region Double Text

        private static object OnDoubleValueTextCoerceValue(DependencyObject sender, object value)
        {
            TypedFieldItemDecimal propertyOwner = sender as TypedFieldItemDecimal;
            if (propertyOwner != null)
                propertyOwner.OnDoubleValueTextCoerced(value);

          // The proposed text is kept even when it fails to parse. Invalid input stays visible,
          // and only IsValid records the failure.
          return  value.ToString();
        }
        
        private void OnDoubleValueTextCoerced(object proposedValue)
        {
            double val = 0;
            // NumberStyles.Float has no AllowThousands, so under en-US "1,000" fails and IsValid
            // becomes false, while "1000" and "1e3" both give 1000.
            if (double.TryParse((string) proposedValue, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
            {
                // Setting DoubleValue runs its own coercion, so in the list subclass a parsed
                // number outside the list is snapped to the first entry.
                this.DoubleValue = val;
                IsValid = true;
            }
            else
                IsValid = false;
        }
        #endregion

        #region Double

        /// <summary>
        /// The default hook accepts every value; TypedFieldItemDecimalList overrides it.
        /// </summary>
        protected virtual object OnValueCoerceValue(object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// The static coerce callback forwards to the instance's virtual hook and leaves values
        /// unchanged for any other owner type.
        /// </summary>
        private static object OnPropertyValueCoerceValue(DependencyObject d, object baseValue)
        {
            TypedFieldItemDecimal propertyOwner = d as TypedFieldItemDecimal;
            if (propertyOwner != null)
                return propertyOwner.OnValueCoerceValue(baseValue);

            return baseValue;
        }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // No object-level error is reported; only the DoubleValueText column is validated.
            get { return null; }
        }

        public string this[string field]
        {
            get
            {
                // Only DoubleValueText is checked. Queries for any other property name return an
                // empty string.
                if (field == DoubleValueTextProperty.Name)
                {
                    double val = 0;
                    if (string.IsNullOrEmpty(DoubleValueText) ||
                        !double.TryParse(DoubleValueText, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                    {
                        // The tooltip and the returned error use the same localized resource
                        // string, so the hint matches the validation message.
                        TooltipText = TLanguage.GetString(3555);
                        return TLanguage.GetString(3555);
                    }
                }
                // When the text is valid, or another property is queried, the tooltip shows the
                // current text.
                TooltipText = DoubleValueText;
                return string.Empty;
            }
        }

        #endregion

        public override object Value
        {
            get { return DoubleValue; }
        }
    }

    internal class TypedFieldItemDecimalList : TypedFieldItemDecimal
    {
        #region Private IVars

        /// <summary>
        /// Holds the allowed values. It is filled by SetValueList and read by the coercion hook and
        /// by ResetToDefaultValue.
        /// </summary>
        internal static readonly DependencyProperty DecimalValueListProperty =
            DependencyProperty.Register("DecimalValueList", typeof(List<double>), typeof(TypedFieldItemDecimalList),
            new UIPropertyMetadata(TypedFieldItem.OnPropertyValueChanged));

        #endregion

        #region Constructors

        public TypedFieldItemDecimalList(Guid guidValue)
            : base(guidValue)
        {
            HasDefaultValueList = true;
        }

        #endregion

        #region Public Properties & Methods

        internal List<double> DecimalValueList
        {
            get
            {
                return (List<double>)GetValue(DecimalValueListProperty);
            }
            set
            {
                SetValue(DecimalValueListProperty, value);
            }
        }

        #endregion

        #region Private Methods

        private static List<double> ConvertValues(IEnumerable<string> values)
        {
            var ret = new List<double>();
            
            foreach (string val in values)
            {
                // Entries are parsed with the invariant culture. Text that is not a number throws
                // FormatException, and a null entry becomes 0.
                ret.Add(System.Convert.ToDouble(val, CultureInfo.InvariantCulture));
            }

            return ret;
        }

        #endregion

        #region TypedFieldItemDecimal Members

        /// <summary>
        /// Uses exact double equality. With a list [1.5, 2.5], a proposed 3.0 is coerced to 1.5. A
        /// null or empty list lets any double through.
        /// </summary>
        protected override object OnValueCoerceValue(object baseValue)
        {
            if (DecimalValueList != null && DecimalValueList.Count > 0 && baseValue is double)
            {
                if (!DecimalValueList.Contains((double)baseValue))
                    return DecimalValueList[0];
            }
            return baseValue;
        }

        #endregion

        #region TypedFieldItem Members

        public override void ResetToDefaultValue()
        {
            // The base reset has already stored the default, possibly snapped by coercion. The
            // checks below then store the first entry explicitly when the default is unusable.
            base.ResetToDefaultValue();

            if (DefaultValue != null)
            {
                // parsed stays false when DefaultValue is neither a double nor invariant-parsable
                // text. That case also falls back to the first entry.
                bool parsed = false;
                double value;
                if (DefaultValue is double)
                {
                    value = (double)DefaultValue;
                    parsed = true;
                }
                else if (double.TryParse(DefaultValue.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    value = System.Convert.ToDouble(DefaultValue, CultureInfo.InvariantCulture);
                    parsed = true;
                }
                // With a null or empty list, the value left by the base reset stands.
                if (DecimalValueList != null && DecimalValueList.Count > 0)
                {
                    if (parsed)
                    {
                        if (!DecimalValueList.Contains(value))
                            this.SetValue(DecimalValueList[0]);
                    }
                    else
                        this.SetValue(DecimalValueList[0]);
                }
            }
        }

        public override void SetValueList(List<string> values)
        {
            // Replaces the whole allowed list. Conversion exceptions propagate to the caller.
            DecimalValueList = ConvertValues(values);
        }

        #endregion
    }
}
