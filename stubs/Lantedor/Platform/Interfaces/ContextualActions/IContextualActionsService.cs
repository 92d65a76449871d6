// Stand-in for the platform's contextual action service contract (the framework assembly is not here): the workspace
// service that builds the menu items of the contextual actions offered in a context.
using System.Collections.Generic;
using System.Windows.Controls;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IContextualActionsService
    {
        IList<MenuItem> BuildMenuItems(IContextualActionContext context);
    }
}
