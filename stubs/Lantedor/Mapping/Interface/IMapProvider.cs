// Stand-in for the map engine SDK (not available here): a source of map tiles that an engine displays.
namespace Lantedor.Mapping.Interface
{
    public interface IMapProvider
    {
    }
}
