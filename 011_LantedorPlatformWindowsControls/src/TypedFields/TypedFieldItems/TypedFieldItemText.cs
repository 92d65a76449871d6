using System;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// TypedFieldItem with Text
    /// </summary>
    internal class TypedFieldItemText : TypedFieldItemValueBase
    {
        #region internal property StringValue

        internal static readonly DependencyProperty StringValueProperty =
            DependencyProperty.Register("StringValue", typeof(string), typeof(TypedFieldItemText), new PropertyMetadata(null, OnPropertyValueChanged, OnPropertyValueCoerceValue));

        internal string StringValue
        {
            get
            {
                return (string)GetValue(StringValueProperty);
            }
            set
            {
                SetValue(StringValueProperty, value);
            }
        }
        #endregion internal property StringValue

        #region public override object Value

        /// <summary>
        /// The Value of this typed field item.
        /// </summary>
        public override object Value
        {
            get
            {
                return StringValue;
            }
        }

        #endregion public override object Value

        /// <summary>
        /// Constructor
        /// </summary>
        public TypedFieldItemText(Guid guidValue)
            : base(guidValue, CustomFieldType.Text)
        {
            StringValue = string.Empty;
        }

        public override bool IsValueValid()
        {
            if (IsMandatory)
            {
                return !string.IsNullOrEmpty(StringValue);
            }

            return base.IsValueValid();
        }

        /// <summary>
        /// Reset internal property.
        /// </summary>
        public override void ResetToDefaultValue()
        {
            string value = string.Empty;
            if (DefaultValue != null)
            {
                value = DefaultValue.ToString();
            }
            
            SetValue(value);
        }

        public override void SetValue(XmlCustomField.ColumnKeyPair keyPair)
        {
            StringValue = keyPair.StringValue;
        }

        /// <summary>
        /// Set the value
        /// </summary>
        /// <param name="value">A string</param>
        public override void SetValue(object value)
        {
            if(value is string)
            {
                StringValue = (string)value;
            }
            else
            {
                throw new ArgumentOutOfRangeException();   
            }
        }

        /// <summary>
        /// Fill a KeyPair with the value of this X-Field 
        /// </summary>
        /// <param name="keyPair">The keyPair to fill</param>
        protected override void GetValue(ref XmlCustomField.ColumnKeyPair keyPair)
        {
            keyPair.StringValue = StringValue;
        }

        /// <summary>
        /// Allow sub-classes to change the property value
        /// </summary>
        /// <param name="baseValue">The local value</param>
        /// <returns>The value to use instead of the local</returns>
        protected virtual object OnValueCoerceValue(object baseValue)
        {
            return baseValue;
        }

        /// <summary>
        /// Check that value can be set in valueList. If not change it by a default value.
        /// </summary>
        private static object OnPropertyValueCoerceValue(DependencyObject d, object baseValue)
        {
            TypedFieldItemText typedFieldItemText = d as TypedFieldItemText;

            if (typedFieldItemText != null)
            {
                return typedFieldItemText.OnValueCoerceValue(baseValue);
            }

            return baseValue;
        }
    }
}
