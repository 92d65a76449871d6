using System;
using System.Globalization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.TypedFields
{
    /// <summary>
    /// Creates the typed field items that a search filter adds for its fields.
    /// </summary>
    public static class TypedFieldItemHelper
    {
        /// <summary>
        /// Creates the search item of a custom field: a time range for dates, else an item that matches its value.
        /// </summary>
        public static TypedFieldItem CreateTypedFieldSearchItem(IWorkspace workspace, ICustomField customField, string name, object value)
        {
            if (customField.ValueType == CustomFieldType.DateTime || customField.ValueType == CustomFieldType.Time)
            {
                return CreateTypedFieldSearchItem(workspace, customField.Guid, customField.ValueType, name);
            }

            TypedFieldItemValueBase item = CustomFieldItemHelper.CreateCustomFieldItem(workspace, customField);
            if (item != null)
            {
                item.Name = name;
                item.IsMandatory = false;
                SetSearchValue(item, value);
            }
            return item;
        }

        /// <summary>
        /// Creates the search item of a field that is not a custom field.
        /// </summary>
        public static TypedFieldItem CreateTypedFieldSearchItem(IWorkspace workspace, CustomFieldType type, string name, object value)
        {
            TypedFieldItem item = CreateTypedFieldSearchItem(workspace, Guid.Empty, type, name);
            var valueItem = item as TypedFieldItemValueBase;
            if (valueItem != null)
            {
                SetSearchValue(valueItem, value);
            }
            return item;
        }

        private static TypedFieldItem CreateTypedFieldSearchItem(IWorkspace workspace, Guid guid, CustomFieldType type, string name)
        {
            TypedFieldItem item = type == CustomFieldType.DateTime || type == CustomFieldType.Time
                ? new TypedFieldItemRangeDateTime(guid)
                : CustomFieldItemHelper.CreateTypedFieldItem(guid, type, false);
            if (item != null)
            {
                item.Name = name;
                item.Initialize(workspace);
                item.ResetToDefaultValue();
            }
            return item;
        }

        /// <summary>
        /// Sets the value a search was saved with; a value saved as text is read back in the type of the item's value.
        /// </summary>
        private static void SetSearchValue(TypedFieldItemValueBase item, object value)
        {
            if (value == null)
            {
                return;
            }

            Type valueType = item.Value == null ? null : item.Value.GetType();
            if (value is string && valueType != null && valueType != typeof(string))
            {
                value = valueType == typeof(Guid) ? new Guid((string)value) : Convert.ChangeType(value, valueType, CultureInfo.InvariantCulture);
            }
            item.SetValue(value);
        }
    }
}
