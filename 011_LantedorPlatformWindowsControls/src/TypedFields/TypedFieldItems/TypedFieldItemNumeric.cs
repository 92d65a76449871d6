/*
 * Implements an integer custom field whose Int32Value passes through a virtual coercion hook.
 * TypedFieldItemNumericList overrides that hook to keep values inside a list of allowed integers,
 * snapping anything else to the first entry. Both classes turn a DefaultValue given as an int or
 * as text into the initial value on reset, and exchange the value through the Int32Value member of
 * the XML column key pair.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    internal class TypedFieldItemNumeric : TypedFieldItemValueBase
    {
        #region Private IVars

        /// <summary>
        /// This property stores the Number value
        /// </summary>
        public static readonly DependencyProperty Int32ValueProperty =
            DependencyProperty.Register("Int32Value", typeof(int), typeof(TypedFieldItemNumeric),
            new PropertyMetadata(0, TypedFieldItem.OnPropertyValueChanged, OnPropertyValueCoerceValue));

        #endregion

        #region Constructors

        public TypedFieldItemNumeric(Guid guidValue)
            : base(guidValue, CustomFieldType.Int32)
        {
        }

        #endregion

        #region Public Properties & Methods

        public int Int32Value
        {
            get
            {
                return (int)GetValue(Int32ValueProperty);
            }
            set
            {
                SetValue(Int32ValueProperty, value);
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
            // 0 is used when there is no default. A failed int.TryParse also leaves 0, so "12"
            // gives 12 while "abc" and "1.5" both give 0.
            int val = 0;
            if (DefaultValue != null)
            {
                if (DefaultValue is int)
                    val = (int)DefaultValue;
                else
                    int.TryParse(DefaultValue.ToString(), out val);
            }
            // Stored through SetValue(object) as a boxed int, so the type check there always
            // passes.
            this.SetValue(val);
        }

        public override void SetValue(XmlCustomField.ColumnKeyPair keyPair)
        {
            Int32Value = keyPair.Int32Value;
        }

        public override void SetValue(object value)
        {
            // Only a boxed int is accepted. A boxed long, a double or a string throws.
            if (value is int)
                Int32Value = ((int)value);
            else
                throw new ArgumentOutOfRangeException();
        }

        public override object Value
        {
            get { return Int32Value; }
        }

        #endregion

        #region TypedFieldItemValueBase Members

        protected override void GetValue(ref XmlCustomField.ColumnKeyPair keyPair)
        {
            keyPair.Int32Value = Int32Value;
        }

        /// <summary>
        /// The default hook accepts every value; TypedFieldItemNumericList overrides it.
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
            TypedFieldItemNumeric propertyOwner = d as TypedFieldItemNumeric;
            if (propertyOwner != null)
                return propertyOwner.OnValueCoerceValue(baseValue);

            return baseValue;
        }
        #endregion
    }

    internal class TypedFieldItemNumericList : TypedFieldItemNumeric
    {
        #region Private IVars

        /// <summary>
        /// Holds the allowed integers. It is filled by SetValueList and read by the coercion hook
        /// and by ResetToDefaultValue.
        /// </summary>
        internal static readonly DependencyProperty NumericValueListProperty =
            DependencyProperty.Register("NumericValueList", typeof(List<int>), typeof(TypedFieldItemNumericList),
            new UIPropertyMetadata(TypedFieldItem.OnPropertyValueChanged));

        #endregion

        #region Constructors

        public TypedFieldItemNumericList(Guid guidValue)
            : base(guidValue)
        {
            HasDefaultValueList = true;
        }
        #endregion

        #region Public Properties & Methods

        internal List<int> NumericValueList
        {
            get
            {
                return (List<int>)GetValue(NumericValueListProperty);
            }
            set
            {
                SetValue(NumericValueListProperty, value);
            }
        }

        #endregion

        #region Private Methods

        private static List<int> ConvertValues(IEnumerable<string> values)
        {
            var ret = new List<int>();

            foreach (string val in values)
            {
                // Entries are parsed as integers. Text such as "1.5" throws FormatException,
                // values beyond the int range throw OverflowException, and a null entry becomes 0.
                ret.Add(System.Convert.ToInt32(val));
            }

            return ret;
        }

        #endregion

        #region TypedFieldItemNumeric Members

        /// <summary>
        /// With a list [10, 20, 30], a proposed 25 is coerced to 10. A null or empty list lets any
        /// int through.
        /// </summary>
        protected override object OnValueCoerceValue(object baseValue)
        {
            if (NumericValueList != null && NumericValueList.Count > 0 && baseValue is int)
            {
                if (!NumericValueList.Contains((int)baseValue))
                    return NumericValueList[0];
            }
            return baseValue;
        }

        #endregion

        #region TypedFieldItem Members

        public override void ResetToDefaultValue()
        {
            // The base reset has already stored the parsed default, possibly snapped by coercion.
            // The block below re-checks the default against the list.
            base.ResetToDefaultValue();

            if (DefaultValue != null)
            {
                bool parsed = false;
                // When parsing fails, value is 0 but parsed stays false, so the first entry is
                // used instead of 0.
                int value = 0;
                if (DefaultValue is int)
                {
                    value = (int)DefaultValue;
                    parsed = true;
                }
                else if (int.TryParse(DefaultValue.ToString(), out value))
                    parsed = true;
                // With a null or empty list, the value left by the base reset stands.
                if (NumericValueList != null && NumericValueList.Count > 0)
                {
                    if (parsed)
                    {
                        if (!NumericValueList.Contains(value))
                            this.SetValue(NumericValueList[0]);
                    }
                    else
                        this.SetValue(NumericValueList[0]);
                }
            }
        }

        public override void SetValueList(List<string> values)
        {
            // Replaces the whole allowed list. Conversion exceptions from ConvertValues propagate
            // to the caller.
            NumericValueList = ConvertValues(values);
        }

        #endregion
    }
}
