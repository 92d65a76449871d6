// Stand-in for the platform's contextual action contract (the framework assembly is not here): an action of the system
// status page's menu.
namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface ISystemStatusContextualAction : IContextualAction
    {
        bool CanExecute(ISystemStatusContextualActionContext context);

        bool Execute(ISystemStatusContextualActionContext context);
    }
}
