// Stand-in for the map engine SDK (not available here): a sub-layer of a map service that is shown.
namespace Lantedor.Mapping.Interface.Layers
{
    public class VisibleLayer
    {
        public string Id { get; set; }

        public string Title { get; set; }
    }
}
