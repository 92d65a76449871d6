// Stand-in for the framework (the framework assembly is not here): the control that configures the condition under which an event triggers.
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
namespace Lantedor.Platform.Interfaces.Events
{
    public interface IConditionalTriggerControl
    {
        bool IsStateValid { get; }

        string XmlConditionalTrigger { get; }

        event EventHandler Modified;

        void Initialize(IWorkspace workspace, string xmlConditionalTrigger);

        void OnSourceEntityChanged(Guid sourceEntity);
    }
}
