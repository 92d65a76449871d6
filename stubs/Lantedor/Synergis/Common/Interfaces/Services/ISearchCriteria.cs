// Stand-in for the SDK's search contract (the framework assembly is not here): the value (criteria) of one search field.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface ISearchCriteria
    {
        string FieldName { get; }

        object Value { get; }
    }
}
