// Stand-in for the platform's input service contract (the host framework is not here; the workspace hands the service
// in): hands device input to the registered listeners.
using Lantedor.Platform.Interfaces.Input;

namespace Lantedor.Platform.Interfaces.Services
{
    public interface IInputDetectionService
    {
        void RegisterInputListener(IInputListener listener);

        void UnregisterInputListener(IInputListener listener);

        /// <summary>
        /// Starts watching the user's input again after the workspace came back from idle mode.
        /// </summary>
        void ResumeFromIdle();
    }
}
