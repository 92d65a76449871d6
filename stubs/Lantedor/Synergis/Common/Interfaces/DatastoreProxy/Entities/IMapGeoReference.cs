// Stand-in for the directory client's entity contract (the framework assembly is not here): how a map image is placed on the earth.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IMapGeoReference
    {
        bool IsValid { get; }
    }
}
