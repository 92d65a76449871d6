// Stand-in for the SDK's custom field range (the framework assembly is not here): a range of values of a custom field
// that an entity query filters on.
namespace Lantedor.Sentinel.Common.Interfaces.CustomFields
{
    public interface ICustomFieldRange : ITypedFieldRange
    {
    }
}
