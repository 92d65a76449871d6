// Stand-in for the directory client's entity contract (the framework assembly is not here): a patroller (a vehicle with
// LPR units).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOPatroller : IBOEntity
    {
    }
}
