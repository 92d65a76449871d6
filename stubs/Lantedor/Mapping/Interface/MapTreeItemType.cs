// Stand-in for the map engine SDK (not available here): what an entry of the layers tree is.
namespace Lantedor.Mapping.Interface
{
    public enum MapTreeItemType
    {
        Group,
        MapService
    }
}
