// Stand-in for the platform's input contract (the framework assembly is not here): a plug-in that listens to input
// devices (keyboards, joysticks) through the input detection service.
using Lantedor.Workspace;

namespace Lantedor.Platform.Interfaces.Input
{
    public interface IInputListener
    {
        void Initialize(IWorkspace workspace);
    }
}
