using System;
using System.Collections.Generic;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;
using Lantedor.VideoSurveillance.Interfaces.Cctv;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Interface for CCTV keyboard service.
    ///
    /// The IWorkspaceExtension is needed so that it can still run the IVideoViewControl events
    ///  such as OnVideoViewChanged.
    /// </summary>
    public interface ICctvKeyboardService : IService, IWorkspaceExtension
    {
        /// <summary>
        /// Returns if a keyboard is connected
        /// or sets whether a keyboard is connected.
        /// </summary>
        bool IsConnected { get; set; }

        /// <summary>
        /// Returns all IKeyboardProtocols that are registered in the service.
        /// </summary>
        IList<IKeyboardProtocol> KeyboardProtocols { get; }

        /// <summary>
        /// The last command received from a keyboard driver.
        /// This is use for the testing of the keyboard protocol.
        /// 
        /// </summary>
        string LastCmdReceived { get; set; }

        /// <summary>
        /// Connect to a keyboard using the given
        /// keyboard protocol GUID.
        /// </summary>
        /// <param name="keyboardProtocolGuid">keyboard protocol guid</param>
        void ConnectKeyboard(Guid keyboardProtocolGuid);

        /// <summary>
        /// Disconnect the currently connected keyboard.
        /// </summary>
        void DisconnectKeyboard();

        /// <summary>
        /// When a new application or tile is selected this is called to setup the
        /// internal state of the service to know the application and tile guids
        /// </summary>
        /// <param name="applicationGuid">the app guid</param>
        /// <param name="monitorId">the guid of the screen on which the tile resides in the system</param>
        /// <param name="tileId">the id of the selected tile</param>
        /// <param name="contentId">the content of the selected tile</param>
        /// <param name="contentEntityType">the entity type of the content</param>
        /// <param name="numberOfTiles">Number of tiles in the screen for iso mode branch purpose</param>
        /// <param name="videoMode">the video mode of the selected monitor, simple or advanced.</param>
        void UpdateTileContext(
            Guid applicationGuid,
            int monitorId,
            int tileId,
            int contentId,
            EntityType contentEntityType,
            int numberOfTiles,
            VideoMode videoMode);
    }
}
