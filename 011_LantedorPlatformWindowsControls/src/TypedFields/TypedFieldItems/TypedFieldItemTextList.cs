using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// TypedFieldItem with Text
    /// </summary>
    internal class TypedFieldItemTextList : TypedFieldItemText
    {
        #region internal property TextValueList

        internal static readonly DependencyProperty TextValueListProperty =
                DependencyProperty.Register("TextValueList", typeof(List<string>), typeof(TypedFieldItemTextList), new UIPropertyMetadata(OnPropertyValueChanged));

        internal List<string> TextValueList
        {
            get
            {
                return (List<string>)GetValue(TextValueListProperty);
            }
            set
            {
                SetValue(TextValueListProperty, value);
            }
        }
        #endregion internal property TextValueList

        /// <summary>
        /// Constructor
        /// </summary>
        public TypedFieldItemTextList(Guid guidValue) : base(guidValue)
        {
            HasDefaultValueList = true;
        }

        public override void ResetToDefaultValue()
        {
            base.ResetToDefaultValue();

            if (TextValueList != null && TextValueList.Count > 0)
            {
                if (DefaultValue == null || string.IsNullOrEmpty(DefaultValue.ToString()))
                {
                    SetValue(TextValueList[0]);
                }
                else
                {
                    if (!TextValueList.Contains(DefaultValue.ToString()))
                    {
                        SetValue(TextValueList[0]);
                    }
                }
            }
        }

        /// <summary>
        /// If it is list then set the list of value
        /// </summary>
        /// <param name="values">A list of values</param>
        public override void SetValueList(List<string> values)
        {
            TextValueList = values;
        }
        /// <summary>
        /// Allow sub-classes to change the property value
        /// </summary>
        /// <param name="baseValue">The local value</param>
        /// <returns>The value to use instead of the local</returns>
        protected override object OnValueCoerceValue(object baseValue)
        {
            // Cannot be in Prism ValidationValueChanged because it is sent when ValueList is set (this call SetValue and set the value to the default before ValueList property is set).
            if (TextValueList != null && TextValueList.Count > 0 && baseValue is string && !TextValueList.Contains((string)baseValue))
            {
                return TextValueList[0];
            }

            return baseValue;
        }
    }
}
