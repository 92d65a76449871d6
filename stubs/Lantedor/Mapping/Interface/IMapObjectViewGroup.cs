// Stand-in for the map engine SDK (not available here): a view that draws visuals of its own beside itself (adorners), which follow it.
using System.Collections.Generic;

namespace Lantedor.Mapping.Interface
{
    public interface IMapObjectViewGroup
    {
        IList<IMapObjectViewChild> GetChildren();
    }
}
