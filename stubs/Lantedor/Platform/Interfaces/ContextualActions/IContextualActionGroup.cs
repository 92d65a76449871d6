// Stand-in for the platform's contextual action contract (the framework assembly is not here): a sub-menu that groups
// contextual actions.
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IContextualActionGroup : IContextualActionBase
    {
        IList<IContextualActionBase> Actions { get; }
    }
}
