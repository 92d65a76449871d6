// Stand-in for the client's action contract (the host framework is not here): handles a kind of routed action the
// client receives.
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    public interface IActionHandler
    {
        ActionType ActionType { get; }

        void Initialize(IWorkspace workspace);

        bool CanExecute(RoutableAction action);

        void Execute(RoutableAction action);
    }
}
