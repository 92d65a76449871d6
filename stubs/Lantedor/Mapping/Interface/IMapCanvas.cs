// Stand-in for the map engine SDK (not available here): the canvas that shows a map engine's map with its layers.
namespace Lantedor.Mapping.Interface
{
    public interface IMapCanvas
    {
        Lantedor.Mapping.Layers.MapLayerManager LayerManager { get; }
    }
}
