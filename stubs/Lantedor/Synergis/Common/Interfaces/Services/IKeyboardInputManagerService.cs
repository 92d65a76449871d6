// Stand-in for the client's input device service (the devices are not here): the input of the CCTV keyboards and
// joysticks attached to the workstation, which the command manager turns into commands.
using System;
using System.Windows.Input;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IKeyboardInputManagerService
    {
        event EventHandler<InputEventArgs> InputReceived;
    }
}
