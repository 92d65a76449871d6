// Stand-in for the SDK's custom field values (the framework assembly is not here): the value of one custom field of an
// entity, stored in the member that matches its type.
using System;
using System.Xml.Serialization;
using Lantedor.Sentinel.Common.Interfaces.CustomFields;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField
{
    public class XmlCustomField
    {
        public class ColumnKeyPair
        {
            public ColumnKeyPair()
            {
            }

            public ColumnKeyPair(Guid customFieldGuid, CustomFieldType valueType)
            {
                CustomFieldGuid = customFieldGuid;
                CustomFieldType = valueType;
            }

            [XmlAttribute]
            public Guid CustomFieldGuid { get; set; }

            [XmlAttribute]
            public CustomFieldType CustomFieldType { get; set; }

            public string StringValue { get; set; }

            public int Int32Value { get; set; }

            public double DoubleValue { get; set; }

            public DateTime DateTimeValue { get; set; }

            public bool BoolValue { get; set; }

            public Guid GuidValue { get; set; }

            public Guid ImageValue { get; set; }

            /// <summary>
            /// Gets the value held in the member of the field's type.
            /// </summary>
            [XmlIgnore]
            public object Value
            {
                get
                {
                    switch (CustomFieldType)
                    {
                        case CustomFieldType.Int32: return Int32Value;
                        case CustomFieldType.Decimal: return DoubleValue;
                        case CustomFieldType.DateTime:
                        case CustomFieldType.Time: return DateTimeValue;
                        case CustomFieldType.Bool: return BoolValue;
                        case CustomFieldType.Entity: return GuidValue;
                        case CustomFieldType.Image: return ImageValue;
                        default: return StringValue;
                    }
                }
            }

            /// <summary>
            /// Returns the range that matches exactly this value.
            /// </summary>
            public ICustomFieldRange ToCustomFieldRange()
            {
                switch (CustomFieldType)
                {
                    case CustomFieldType.Int32: return Equal(Int32Value);
                    case CustomFieldType.Decimal: return Equal(DoubleValue);
                    case CustomFieldType.DateTime:
                    case CustomFieldType.Time: return Equal(DateTimeValue);
                    case CustomFieldType.Bool: return Equal(BoolValue);
                    case CustomFieldType.Entity: return Equal(GuidValue);
                    case CustomFieldType.Image: return Equal(ImageValue);
                    default: return Equal(StringValue);
                }
            }

            CustomFieldRange<T> Equal<T>(T value)
            {
                return new CustomFieldRange<T>(CustomFieldGuid, CustomFieldType) { LowerBound = value, LowerBoundOperator = FieldRangeType.Equal };
            }
        }
    }
}
