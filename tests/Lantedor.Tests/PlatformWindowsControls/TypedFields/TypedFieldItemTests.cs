/*
 * Checks the editors built for typed custom fields. CustomFieldItemHelper picks an editor class
 * from a field's value type and seeds it from the definition. The editor turns its value into a
 * column key pair for the entity. A search item parses saved text into its own type and produces a
 * range.
 */
using System;
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.TypedFields
{
    public class TypedFieldItemTests
    {
        /// <summary>
        /// A custom field definition as the system configuration holds it.
        /// </summary>
        private sealed class Field : ICustomField
        {
            /// <summary>
            /// A fresh Guid per instance, checked later as the key the editor writes its value
            /// under.
            /// </summary>
            public Guid Guid { get; } = Guid.NewGuid();
            public string FieldName { get; set; }
            public CustomFieldType ValueType { get; set; }
            public EntityType EntityType { get; set; }
            public object DefaultValue { get; set; }
            public bool IsMandatory { get; set; }
            public bool ShowInReports { get; set; }
            public Guid Partition { get; set; }
            public IList<string> ValueList { get; set; } = new List<string>();
        }

        [Fact]
        public void CustomFieldEditor_IsChosenByTheFieldsType_AndStartsAtItsDefault_AndGivesItsValueToTheEntity()
        {
            var speed = new Field { FieldName = "Speed", ValueType = CustomFieldType.Int32, DefaultValue = "12", IsMandatory = true };

            TypedFieldItemValueBase item = CustomFieldItemHelper.CreateCustomFieldItem(null, speed);

            Assert.IsType<TypedFieldItemNumeric>(item);
            // The default text "12" becomes the integer 12, so the boxed value equals the int 12.
            Assert.Equal(new object[] { "Speed", true, 12 }, new object[] { item.Name, item.IsMandatory, item.Value });
            var pair = item.ToColumnKeyPair();
            Assert.Equal(new object[] { speed.Guid, CustomFieldType.Int32, 12 }, new object[] { pair.CustomFieldGuid, pair.CustomFieldType, pair.Value });

            Assert.IsType<TypedFieldItemText>(CustomFieldItemHelper.CreateCustomFieldItem(null, new Field { FieldName = "Note", ValueType = CustomFieldType.Text }));
            // This helper creates no editor for a Bool field and returns null.
            Assert.Null(CustomFieldItemHelper.CreateCustomFieldItem(null, new Field { FieldName = "Paid", ValueType = CustomFieldType.Bool }));
        }

        [Fact]
        public void EntityField_WithoutDefault_IsResetToNoEntity()
        {
            // The item is built without a default value, so ResetToDefaultValue clears it to
            // Guid.Empty rather than to any earlier value.
            var item = new TypedFieldItemEntity(Guid.NewGuid());
            item.SetValue(Guid.NewGuid());

            item.ResetToDefaultValue();

            Assert.Equal(Guid.Empty, item.Value);
        }

        [Fact]
        public void SearchItem_ReadsASavedTextValueInItsOwnType_AndMatchesIt()
        {
            var item = (TypedFieldItemValueBase)TypedFieldItemHelper.CreateTypedFieldSearchItem(null, CustomFieldType.Decimal, "Weight", "2.5");
            // The text "2.5" for a Decimal field reads back as the double 2.5, because boxed
            // values are compared by type as well as by value.
            Assert.Equal(2.5, item.Value);
            var range = Assert.IsType<CustomFieldRange<double>>(item.ToTypedFieldRange());
            // A single search value becomes an Equal range whose lower bound holds the value.
            Assert.Equal(new object[] { 2.5, FieldRangeType.Equal }, new object[] { range.LowerBound, range.LowerBoundOperator });
        }
    }
}
