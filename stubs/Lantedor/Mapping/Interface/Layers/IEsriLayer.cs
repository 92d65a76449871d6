// Stand-in for the map engine SDK (not available here): a layer of an ESRI map service, with the id of the layer it
// belongs to ("-1" or none for a top layer).
namespace Lantedor.Mapping.Interface.Layers
{
    public interface IEsriLayer
    {
        string ParentLayerId { get; }
    }
}
