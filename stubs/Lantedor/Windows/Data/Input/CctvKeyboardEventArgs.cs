// Stand-in for the UI framework's input devices (the devices are not here): a key of a CCTV keyboard, with the number
// typed on the keyboard before it.
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    public class CctvKeyboardEventArgs : InputEventArgs
    {
        public CctvKeyboardEventArgs(InputDevice device, int timestamp, KeyTransition keyTransition, int argument)
            : base(device, timestamp)
        {
            KeyTransition = keyTransition;
            Argument = argument;
        }

        public KeyTransition KeyTransition { get; }

        public int Argument { get; }
    }
}
