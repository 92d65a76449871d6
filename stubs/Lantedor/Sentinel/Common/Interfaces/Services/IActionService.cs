// Stand-in for the client's action service contract (the host framework is not here; the workspace hands the service
// in): sends actions to the directory, which routes them to their recipients.
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Sentinel.Common.Interfaces.Services
{
    public interface IActionService
    {
        void LaunchAction(RoutableAction action);

        /// <summary>
        /// The types of the actions that can be configured for the usage.
        /// </summary>
        System.Collections.Generic.IEnumerable<Lantedor.Synergis.Common.Enumerations.ActionType> GetActionTypes(Lantedor.Synergis.Common.Enumerations.ActionUsage actionUsage);

        /// <summary>
        /// A new control that configures actions of the type, or null when no module gives one.
        /// </summary>
        Lantedor.Synergis.Common.Interfaces.Actions.IActionConfigCtl CreateControl(Lantedor.Synergis.Common.Enumerations.ActionType actionType);
    }
}
