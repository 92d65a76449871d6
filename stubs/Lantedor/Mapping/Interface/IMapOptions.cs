// Stand-in for the map engine SDK (not available here): the options page of a map engine, which the engine
// assemblies provide beside their engines.
namespace Lantedor.Mapping.Interface
{
    public interface IMapOptions
    {
    }
}
