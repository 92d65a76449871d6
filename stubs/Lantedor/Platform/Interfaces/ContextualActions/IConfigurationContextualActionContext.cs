// Stand-in for the platform's contextual action contract (the framework assembly is not here): the context of a menu
// opened on entities (Configuration).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IConfigurationContextualActionContext : IContextualActionContext
    {
        IList<Guid> SelectedEntities { get; }

        IConfigurationPage Page { get; }
    }
}
