// Stand-in for the client's map engine contract (the framework assembly is not here): a map object that a mapping
// engine built from a page's event or entity and shows on its map as a view.
namespace Lantedor.Synergis.Common.Interfaces.Mapping
{
    public interface IMapObject : Lantedor.Mapping.Interface.IMapObjectView
    {
    }
}
