using System;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// A typed field that holds one value, stored in a custom field's value pair.
    /// </summary>
    public abstract class TypedFieldItemValueBase : TypedFieldItem
    {
        protected TypedFieldItemValueBase(Guid guidValue, CustomFieldType type)
            : base(guidValue, type)
        {
        }

        /// <summary>
        /// Sets the value of the field.
        /// </summary>
        public abstract void SetValue(object value);

        /// <summary>
        /// Sets the value from a custom field's value pair.
        /// </summary>
        public abstract void SetValue(XmlCustomField.ColumnKeyPair keyPair);

        /// <summary>
        /// Returns the value as a custom field's value pair.
        /// </summary>
        public XmlCustomField.ColumnKeyPair ToColumnKeyPair()
        {
            var keyPair = new XmlCustomField.ColumnKeyPair(GuidValue, Type);
            GetValue(ref keyPair);
            return keyPair;
        }

        /// <summary>
        /// Gets the range that matches the value of the field.
        /// </summary>
        public override ITypedFieldRange ToTypedFieldRange()
        {
            return ToColumnKeyPair().ToCustomFieldRange();
        }

        /// <summary>
        /// Fills a value pair with the value of the field.
        /// </summary>
        protected abstract void GetValue(ref XmlCustomField.ColumnKeyPair keyPair);
    }
}
