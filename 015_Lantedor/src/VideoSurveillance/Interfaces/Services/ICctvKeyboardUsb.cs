using System;
using Lantedor.Synergis.Common.Interfaces.Joystick;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// USB keyboard manager. Handle the connection
    /// and the communication with the connected keyboard.
    ///
    /// This must be implement on a C# interface else the old implementation will cause
    ///  problems when handling the keyboard - Research given to not do an adapter
    ///  and just keep the older core code alone and make a special interface for the
    ///  keys specifics
    /// </summary>
    public interface ICctvKeyboardUsb : ICctvKeyboard
    {
        /// <summary>
        ///  Returns the vendor ID of the connected keyboard
        /// </summary>
        int VendorId { get; }

        /// <summary>
        ///  Returns the product ID of the connected keyboard
        /// </summary>
        int ProductId { get; }

        /// <summary>
        /// Returns the guid of the joystick associated with the keyboard
        /// </summary>
        Guid LinkedJoystick { get; }

        /// <summary>
        /// Links a joystick to this keyboard
        /// </summary>
        void SetJoystick(IJoystick joystick);

        /// <summary>
        /// Keyboard has been connected
        /// </summary>
        void OnKeyboardConnected();

        /// <summary>
        /// Keyboard has been disconnected, must validate the context by checking if it exist
        /// </summary>
        void OnKeyboardDisconnected();
    }
}
