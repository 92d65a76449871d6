using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Keyboard state shared by the USB and bridge variants: the focussed camera, monitor, tile and
    /// application numbers, plus raw input handling.
    /// </summary>
    public interface ICctvKeyboard : IDisposable
    {
        /// <summary>
        /// Write-only, so nothing here can read the address back.
        /// </summary>
        int Address { set; }

        /// <summary>
        /// Gets or sets the currently focussed camera number.
        /// </summary>
        int CameraNumber { get; set; }

        /// <summary>
        /// Gets or sets the currently focussed monitor number.
        /// </summary>
        int MonitorNumber { get; set; }

        /// <summary>
        /// Gets or sets the number of the application that the keyboard is associated with.
        /// </summary>
        int ApplicationNumber { get; set; }

        /// <summary>
        /// Gets or sets the currently focussed tile number.
        /// </summary>
        int TileNumber { get; set; }

        /// <summary>
        /// Gets or sets whether the keyboard is in playback mode so we can serve commands adequately.
        /// </summary>
        bool KeyboardInPlaybackMode { get; set; }

        /// <summary>
        ///  Gets or sets the number of tiles in the screen for iso mode branching purposes
        /// </summary>
        int NumberOfTiles { get; set; }

        /// <summary>
        /// Process the received data through the given keyboard protocol
        /// </summary>
        /// <param name="data">received data</param>
        /// <param name="dataSize">received data size</param>
        void OnReceiveFromKeyboard(byte[] data, uint dataSize);
    }

    /// <summary>
    /// Bridge variant that reports keyboard activity through events and builds its protocol from a
    /// protocol guid.
    /// </summary>
    public interface ICctvKeyboardBridge : ICctvKeyboard
    {
        /// <summary>
        ///  Returns the guid of the joystick associated with the keyboard
        /// </summary>
        Guid LinkedJoystick { get; }

        /// <summary>
        /// Raised with the raw data of a matrix command that could not be handled.
        /// </summary>
        event EventHandler<KeyboardDataEventArgs> BadMatrixCommandReceived;

        /// <summary>
        /// Raised with the raw data of a PTZ command that could not be handled.
        /// </summary>
        event EventHandler<KeyboardDataEventArgs> BadPtzCommandReceived;

        /// <summary>
        /// Raised with the command data received from the keyboard.
        /// </summary>
        event EventHandler<KeyboardDataEventArgs> CommandDataReceived;

        /// <summary>
        /// Raised when the keyboard connection is lost.
        /// </summary>
        event EventHandler Disconnected;

        /// <summary>
        /// Validate the ID of the any given type of entities
        /// </summary>
        event EventHandler<KeyboardIdValidationEventArgs> IdValidationRequested;

        /// <summary>
        ///  Mainly raised for the Matrix keyboard used to indicate a Ptz command was received
        /// </summary>
        event EventHandler<KeyboardPtzCommandReceivedEventArgs> PtzCommandReceived;

        /// <summary>
        /// Mainly raised for the Matrix keyboard used to indicate video control command were received
        /// </summary>
        event EventHandler<KeyboardMatrixCommandReceivedEventArgs> MatrixCommandReceived;

        /// <summary>
        /// Builds the keyboard protocol identified by the given guid.
        /// </summary>
        void BuildKeyboardProtocol(Guid protocolGuidToBuild);

        /// <summary>
        /// Tears down the protocol with the given id.
        /// </summary>
        void DisconnectKeyboardProtocol(Guid protocolId);

        /// <summary>
        /// Return the product code to use for the vendor id
        /// </summary>
        int GetCctvKeyboardUsbConnectionParameterVendorId();

        /// <summary>
        /// Return the product code to use for the product id
        /// </summary>
        int GetCctvKeyboardUsbConnectionParameterProductId();

        /// <summary>
        /// Initialize the keyboard GRPC client proxy
        /// should be called once when the service takes a keyboard into account
        /// </summary>
        /// <param name="cctvKeyboardClientServiceHost">The host url of the service</param>
        void Initialize(string cctvKeyboardClientServiceHost);

        /// <summary>
        ///  Called when the hardware keyboard has been connected, via usb
        /// </summary>
        void OnUsbDeviceConnected();

        /// <summary>
        ///  Called when the hardware keyboard has been disconnected, via usb
        /// </summary>
        void OnUsbDeviceDisconnected();

        /// <summary>
        /// Links a joystick to this keyboard
        /// </summary>
        void SetJoystick(Synergis.Common.Interfaces.Joystick.IJoystick joystick);
    }

    /// <summary>
    /// Handlers that a keyboard protocol calls back into the host.
    /// </summary>
    public interface ICctvKeyboardCallback
    {
        /// <summary>
        /// The returned flag and the out flag are separate results, so callers must read both
        /// rather than treating the return value as the validity of the id.
        /// </summary>
        bool IsIDValidForGivenType(uint id, Synergis.Common.Enumerations
            .EntityType typeOfIdToCheck, out bool valid);

        /// <summary>
        /// The buffer is passed by ref, so the handler may replace the array; dataSize gives the
        /// count of meaningful bytes, which can be smaller than the array length.
        /// </summary>
        bool OnBadMatrixCommand(ref byte[] data, uint dataSize);

        /// <summary>
        /// Same buffer rules as the bad matrix command handler.
        /// </summary>
        bool OnBadPTZCommand(ref byte[] data, uint dataSize);

        /// <summary>
        ///  Keyboard has requested a login, retrun true if it was successful
        /// </summary>
        bool OnKeyboardLogin(string pinNumber, string password);

        /// <summary>
        /// The returned flag reports whether the logout succeeded.
        /// </summary>
        bool OnKeyboardLogout();

        /// <summary>
        ///  Keyboard has been disconnected, must validate the context by checking if it is still there
        /// </summary>
        void OnKeyboardDisconnected();

        /// <summary>
        /// Received a matrix command, just do it
        /// </summary>
        void OnMatrixCommand(
            Synergis.Common.Enumerations.MatrixCommand commandCode,
            int arg1, int arg2);

        /// <summary>
        /// Received a PTZ command, just do it
        /// </summary>
        void OnPTZCommand(
            Synergis.Common.Enumerations.PtzCommandType commandTypeCode,
            int arg1, int arg2, int cameraNumber);

        /// <summary>
        /// Passed by ref like the other raw-data callbacks; the bytes to send are limited to
        /// dataSize.
        /// </summary>
        void OnTransmitToKeyboard(ref byte[] data, uint dataSize);
    }
}
