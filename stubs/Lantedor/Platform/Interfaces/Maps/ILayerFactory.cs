// Stand-in for the map platform's contract (not available here): a map layer descriptor that makes the layer shown on a map.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ILayerFactory : ILayerDescriptor
    {
        Lantedor.Mapping.Interface.Layers.IMapLayer CreateLayer();
    }
}
