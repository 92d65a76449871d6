// Stand-in for the SDK's custom field range (the framework assembly is not here): the bounds of the values of one
// custom field, each with its comparison.
using System;

namespace Lantedor.Sentinel.Common.Interfaces.CustomFields
{
    public class CustomFieldRange<T> : ICustomFieldRange
    {
        public CustomFieldRange(Guid customFieldGuid, CustomFieldType dataType)
        {
            CustomFieldGuid = customFieldGuid;
            DataType = dataType;
        }

        public Guid CustomFieldGuid { get; }

        public CustomFieldType DataType { get; }

        public T LowerBound { get; set; }

        public FieldRangeType LowerBoundOperator { get; set; }

        public T UpperBound { get; set; }

        public FieldRangeType UpperBoundOperator { get; set; }
    }
}
