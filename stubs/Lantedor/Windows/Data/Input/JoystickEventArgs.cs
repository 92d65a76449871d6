// Stand-in for the UI framework's input devices (the devices are not here): a move of a joystick, at a speed.
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    public class JoystickEventArgs : InputEventArgs
    {
        public JoystickEventArgs(InputDevice device, int timestamp, int speed)
            : base(device, timestamp)
        {
            Speed = speed;
        }

        public int Speed { get; }
    }
}
