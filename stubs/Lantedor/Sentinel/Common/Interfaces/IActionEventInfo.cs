// Stand-in for the SDK's event-to-action entry (the framework assembly is not here): an action configured on an entity's
// event, with its id.
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Sentinel.Common.Interfaces
{
    public interface IActionEventInfo
    {
        int ID { get; }

        RoutableAction Action { get; }
    }
}
