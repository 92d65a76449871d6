/*
 * Turns a custom field's definition into an editing item in two steps. CreateTypedFieldItem picks
 * the item class from the value type and from whether a value list exists. CreateCustomFieldItem
 * then copies the name, mandatory flag and default, binds the workspace, loads the list and
 * applies the default.
 */
using System;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls.CustomFields
{
    /// <summary>
    /// Creates the typed field item that edits a custom field.
    /// </summary>
    public static class CustomFieldItemHelper
    {
        /// <summary>
        /// Creates the item that edits <paramref name="customField"/>, set to its default value; null for a type that has
        /// no editor.
        /// </summary>
        public static TypedFieldItemValueBase CreateCustomFieldItem(IWorkspace workspace, ICustomField customField)
        {
            // A null list and an empty list both count as no list; for example, a Text field whose
            // list has zero entries gets a free-text item.
            bool hasValueList = customField.ValueList != null && customField.ValueList.Count > 0;
            TypedFieldItemValueBase item = CreateTypedFieldItem(customField.Guid, customField.ValueType, hasValueList);
            if (item != null)
            {
                item.Name = customField.FieldName;
                item.IsMandatory = customField.IsMandatory;
                // The default is copied before ResetToDefaultValue runs, because the reset reads
                // DefaultValue to pick the starting value.
                item.DefaultValue = customField.DefaultValue;
                item.Initialize(workspace);
                if (hasValueList)
                {
                    // ToList copies the values into a new list, which the item receives.
                    item.SetValueList(customField.ValueList.ToList());
                }
                // This runs last, after Initialize and the list, so the default is applied to a
                // fully set-up item.
                item.ResetToDefaultValue();
            }
            return item;
        }

        /// <summary>
        /// DateTime and Time share the same item classes, Entity and Image ignore hasValueList, and
        /// any other type returns null, which CreateCustomFieldItem passes back unchanged.
        /// </summary>
        internal static TypedFieldItemValueBase CreateTypedFieldItem(Guid guid, CustomFieldType type, bool hasValueList)
        {
            switch (type)
            {
                case CustomFieldType.Text:
                    return hasValueList ? new TypedFieldItemTextList(guid) : new TypedFieldItemText(guid);
                case CustomFieldType.Int32:
                    return hasValueList ? new TypedFieldItemNumericList(guid) : new TypedFieldItemNumeric(guid);
                case CustomFieldType.Decimal:
                    return hasValueList ? new TypedFieldItemDecimalList(guid) : new TypedFieldItemDecimal(guid);
                case CustomFieldType.DateTime:
                case CustomFieldType.Time:
                    return hasValueList ? new TypedFieldItemDateTimeList(guid) : new TypedFieldItemDateTime(guid);
                case CustomFieldType.Entity:
                    return new TypedFieldItemEntity(guid);
                case CustomFieldType.Image:
                    return new TypedFieldItemImage(guid);
                default:
                    return null;
            }
        }
    }
}
