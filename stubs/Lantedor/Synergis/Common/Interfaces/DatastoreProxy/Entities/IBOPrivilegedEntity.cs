// Stand-in for the directory client's entity contract (the framework assembly is not here): an entity that holds privileges (a user or user group).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOPrivilegedEntity : IBOEntity
    {
        bool IsAdministrator { get; }
    }
}
