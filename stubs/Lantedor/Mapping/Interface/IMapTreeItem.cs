// Stand-in for the map engine SDK (not available here): an entry of the layers tree of a map configuration.
namespace Lantedor.Mapping.Interface
{
    public interface IMapTreeItem
    {
        int Priority { get; }
    }
}
