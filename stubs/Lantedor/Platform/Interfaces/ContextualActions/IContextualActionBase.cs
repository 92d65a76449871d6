// Stand-in for the platform's contextual action contract (the framework assembly is not here): an item of a contextual
// menu, an action or a group of actions.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations.Images;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IContextualActionBase
    {
        Guid Id { get; }

        Guid Group { get; }

        string Name { get; }

        ImageSource Icon { get; }

        Shape Shape { get; }

        int Priority { get; }

        void Initialize(IWorkspace workspace);

        bool CanExecute(IContextualActionContext context);

        MenuItem BuildMenuItem(IContextualActionContext context);
    }
}
