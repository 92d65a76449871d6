// Stand-in for the platform's contextual action contract (the framework assembly is not here): an action of a contextual
// menu, offered in the contexts it supports.
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IContextualAction : IContextualActionBase, ICloneable
    {
        IList<Guid> SupportedContexts { get; }

        bool Execute(IContextualActionContext context);

        new IContextualAction Clone();
    }
}
