using System;

namespace Lantedor.Synergis.Windows.Data.Fields
{
    /// <summary>
    /// The value of a custom field in a result row, with the custom field it belongs to.
    /// </summary>
    public sealed class CustomFieldValueWrapper : IComparable
    {
        public CustomFieldValueWrapper(Guid customField, object value)
        {
            CustomField = customField;
            Value = value;
        }

        public CustomFieldValueWrapper(Guid entity, Guid customField, object value)
            : this(customField, value)
        {
            Entity = entity;
        }

        /// <summary>
        /// Gets the entity whose value it is (empty when not given).
        /// </summary>
        public Guid Entity { get; }

        /// <summary>
        /// Gets the custom field.
        /// </summary>
        public Guid CustomField { get; }

        /// <summary>
        /// Gets the value (null when it is not set).
        /// </summary>
        public object Value { get; }

        public int CompareTo(object obj)
        {
            var other = obj as CustomFieldValueWrapper;
            object otherValue = other != null ? other.Value : obj;
            if (Value == null)
            {
                return otherValue == null ? 0 : -1;
            }
            if (otherValue == null)
            {
                return 1;
            }
            var comparable = Value as IComparable;
            return comparable != null && Value.GetType() == otherValue.GetType()
                ? comparable.CompareTo(otherValue)
                : string.Compare(Value.ToString(), otherValue.ToString(), StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }
}
