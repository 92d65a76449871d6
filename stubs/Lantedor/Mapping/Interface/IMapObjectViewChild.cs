// Stand-in for the map engine SDK (not available here): a visual that a view draws beside itself on the map (an adorner), which follows the view.
namespace Lantedor.Mapping.Interface
{
    public interface IMapObjectViewChild
    {
    }
}
