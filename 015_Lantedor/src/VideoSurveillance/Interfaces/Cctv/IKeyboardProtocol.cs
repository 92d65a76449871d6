using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.VideoSurveillance.Interfaces.Services;
using System;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Interfaces.Cctv
{
   /// <summary>
   /// A protocol for an external CCTV keyboard. It is disposable, so the owner must dispose it. It
   /// is set up with Initialize, then connected with Connect, and IsConnectedChanged reports
   /// changes to the connection.
   /// </summary>
   public interface IKeyboardProtocol : IDisposable
   {
      /// <summary>
      /// Gets the keyboard protocol connection type.
      /// </summary>
      CctvConnectionType ConnectionType { get; }
      /// <summary>
      /// Indicates if the protocol is connected.
      /// </summary>
      bool IsConnected { get; }
      /// <summary>
      /// Gets the settings view.
      /// </summary>
      IKeyboardProtocolSettingsView SettingsView { get; }

      /// <summary>
      /// Identifier that refers to the type of the keyboard protocol.
      /// </summary>
      Guid Identifier { get; }
      /// <summary>
      /// The keyboard protocol name.
      /// </summary>
      string Name { get; }
      /// <summary>
      /// Notifies when "IsConnected" changes.
      /// </summary>
      event EventHandler<EventArgs> IsConnectedChanged;

      /// <summary>
      /// Builds the cctv keyboard.
      /// </summary>
      /// <param name="callback">The callback.</param>
      ICctvKeyboard BuildKeyboard(ICctvKeyboardCallback callback);
      /// <summary>
      /// Connects the specified keyboard bridge.
      /// </summary>
      /// <param name="keyboardBridge">The keyboard bridge.</param>
      void Connect(ICctvKeyboardBridge keyboardBridge);
      /// <summary>
      /// Disconnects this instance.
      /// </summary>
      void Disconnect();
      /// <summary>
      /// Initializes with the specified workspace.
      /// </summary>
      /// <param name="workspace">The workspace.</param>
      void Initialize(IWorkspace workspace);
      /// <summary>
      /// Gets the settings.
      /// </summary>
      /// <returns></returns>
      string GetSettings();
      /// <summary>
      /// Loads the settings.
      /// </summary>
      /// <param name="serializedXml">Serialized XML.</param>
      void LoadSettings(string serializedXml);

      /// <summary>
      /// Refreshes SettingsView, for example after LoadSettings.
      /// </summary>
      void ReloadSettingsView();
   }
}
