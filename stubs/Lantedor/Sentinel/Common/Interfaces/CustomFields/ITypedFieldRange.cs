// Stand-in for the SDK's typed field range (the framework assembly is not here): a range of values of a typed field
// that a query filters on.
using System;

namespace Lantedor.Sentinel.Common.Interfaces.CustomFields
{
    public interface ITypedFieldRange
    {
        Guid CustomFieldGuid { get; }

        CustomFieldType DataType { get; }
    }
}
