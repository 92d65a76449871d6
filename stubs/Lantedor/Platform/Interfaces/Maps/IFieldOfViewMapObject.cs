// Stand-in for the map platform's contract (not available here): a view of a camera that shows its field of view on the map.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IFieldOfViewMapObject : IMapObjectView
    {
    }
}
