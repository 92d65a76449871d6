// Stand-in for the framework (the framework assembly is not here): the control that configures one type of action.
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
namespace Lantedor.Synergis.Common.Interfaces.Actions
{
    public interface IActionConfigCtl
    {
        bool IsStateValid { get; }

        event EventHandler Modified;

        void Initialize(IWorkspace workspace, RoutableAction action, ActionUsage actionUsage, bool persistedHotAction, EntityType sourceEntityType, EventTypeData sourceEventType, EntityType conditionalEntityType);

        void UpdateAction(RoutableAction action);

        void UpdateSource(EntityType sourceEntityType, EventTypeData sourceEventType, EntityType conditionalEntityType);
    }
}
