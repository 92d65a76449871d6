// Stand-in for the directory client's entity contract (the framework assembly is not here): an elevator, the group of
// the access points of its floors.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOElevator : IBOEntity
    {
    }
}
