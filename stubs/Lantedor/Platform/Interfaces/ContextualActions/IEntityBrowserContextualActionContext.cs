// Stand-in for the platform's contextual action contract (the framework assembly is not here): the context of a menu
// opened on entities (EntityBrowser).
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IEntityBrowserContextualActionContext : IContextualActionContext
    {
        IList<Guid> SelectedEntities { get; }
    }
}
