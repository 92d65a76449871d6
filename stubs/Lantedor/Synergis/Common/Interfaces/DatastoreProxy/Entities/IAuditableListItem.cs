// Stand-in for the directory client's audit contract (the framework assembly is not here): an item of a list property
// that the audit trail names by its key.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IAuditableListItem
    {
        string Key { get; }
    }
}
