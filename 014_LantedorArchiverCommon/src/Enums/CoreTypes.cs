using System;

namespace Lantedor.Archiver.Common.Enums
{
   /// <summary>
   /// Represents possible health states of the archiving agent.
   /// </summary>
   [Serializable]
   [Flags]
   public enum HealthState
   {
      ///<summary>
      /// No action is set
      ///</summary>
      None = 0,

      /// <summary>
      /// Agent is writing to disk files.
      /// </summary>
      FileWrite = 0x00000001,
      /// <summary>
      /// Agent has an active connection to the Archiver database.
      /// </summary>
      Database = 0x00000002,

      ///<summary>
      /// Agent has a fully functionnal streaming server up
      ///</summary>
      Streaming = 0x00000004,
   }

   /// <summary>
   /// Represents the error detected when a camera is added.
   /// </summary>
   public enum DiscoverUnitErrorCode
   {
      /// <summary>
      /// No error occured.
      /// </summary>
      None = 0,
      /// <summary>
      /// Certificate or camera login error.
      /// </summary>
      InvalidCredentials = 1,
      /// <summary>
      /// No response in timeout delay
      /// </summary>
      Timeout = 2,
      /// <summary>
      /// The camera refuses connection (network disconnected or device turned off)
      /// </summary>
      CantConnect = 3,
      /// <summary>
      /// Invalid or blank network address.
      /// </summary>
      NoExtension = 4,
      /// <summary>
      /// The network has a limit of connection and you have already connected all your camera
      /// </summary>
      MaxConnectionReached = 5,
      /// <summary>
      /// Driver doesn't match camera which answer on network
      /// </summary>
      InvalidExtensionType = 6,
      /// <summary>
      /// no port to open for http communication
      /// </summary>
      NoDiscoveryPort = 7,
      /// <summary>
      /// error on websdk VdaCreateAxis. a driver sdk problem
      /// </summary>
      InvalidDiscoveryPort = 8,
      /// <summary>
      /// no driver for unittype
      /// </summary>
      NoDriver = 9,
      /// <summary>
      /// unit already exist for this model and extension address
      /// </summary>
      AlreadyConnected = 10,
      /// <summary>
      /// Axis driver compatibility. It was working for red 5.4
      /// </summary>
      BadRequest = 11,
      /// <summary>
      /// digest vs basic issue. not enough logic code to handle all cam mode
      /// </summary>
      InvalidAuthenticationScheme = 12,
      /// <summary>
      /// For camera with https connection
      /// </summary>
      SslCertificateError = 13,
      /// <summary>
      /// Unknown error
      /// </summary>
      Unknown = 14,
   }
}
