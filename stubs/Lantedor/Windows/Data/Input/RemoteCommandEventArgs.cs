// Stand-in for the UI framework's input (the framework assembly is not here): a command another workstation sent to
// this one, pressed or released.
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    public class RemoteCommandEventArgs : InputEventArgs
    {
        public RemoteCommandEventArgs(InputDevice device, int timestamp, bool isTransitionDown)
            : base(device, timestamp)
        {
            IsTransitionDown = isTransitionDown;
        }

        public bool IsTransitionDown { get; }
    }
}
