// Stand-in for the map engine SDK (not available here): the engine of vector road maps, ready as soon as its map is loaded.
namespace Lantedor.Mapping.Interface
{
    public interface IBeNomadEngine : IMapEngine
    {
    }
}
