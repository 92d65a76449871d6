// Stand-in for the map platform's contract (not available here): the map a view is created for.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapContext
    {
    }
}
