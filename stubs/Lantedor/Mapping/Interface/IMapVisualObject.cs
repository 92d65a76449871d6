// Stand-in for the map engine SDK (not available here): a view that the engine draws itself on a layer (not a map item control), selected by a click on it.
namespace Lantedor.Mapping.Interface
{
    public interface IMapVisualObject : IMapObjectView
    {
    }
}
