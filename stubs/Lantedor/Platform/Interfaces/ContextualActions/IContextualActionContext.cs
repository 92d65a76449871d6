// Stand-in for the platform's contextual action contract (the framework assembly is not here): where a contextual menu
// is opened (its context id and the element it targets).
using System;
using System.Windows;

namespace Lantedor.Platform.Interfaces.ContextualActions
{
    public interface IContextualActionContext
    {
        Guid Id { get; }

        UIElement Target { get; }
    }
}
