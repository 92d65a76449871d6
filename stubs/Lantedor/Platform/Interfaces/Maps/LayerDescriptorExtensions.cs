// Stand-in for the map platform's contract (not available here): makes the layer of a descriptor that can make one (ILayerFactory), else null.
namespace Lantedor.Platform.Interfaces.Maps
{
    public static class LayerDescriptorExtensions
    {
        public static Lantedor.Mapping.Interface.Layers.IMapLayer CreateLayer(this ILayerDescriptor descriptor)
        {
            return (descriptor as ILayerFactory)?.CreateLayer();
        }
    }
}
