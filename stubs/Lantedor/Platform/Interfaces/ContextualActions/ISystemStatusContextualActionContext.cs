// Stand-in for the platform's contextual action contract (the framework assembly is not here): the context of a menu
// opened on entities (SystemStatus).
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface ISystemStatusContextualActionContext : IContextualActionContext
    {
        IList<Guid> SelectedEntities { get; }
    }
}
