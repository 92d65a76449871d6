namespace Lantedor.Synergis.Common.Interfaces.Services
{
   /// <summary>
   /// Describes the state of a video export worker.
   /// </summary>
   public enum VideoExportState
   {
      /// <summary>
      /// The export state is unknown.
      /// </summary>
      Undefined = 0,
      /// <summary>
      /// The export is completed successfully.
      /// </summary>
      Successful = 1,
      /// <summary>
      /// The export was canceled by an external call to the <see cref="IVideoExport.Cancel"/> method.
      /// </summary>
      Cancelled = 2,
      /// <summary>
      /// The export is (partially/totally) terminated early because no video is available in the required time range.
      /// </summary>
      NoVideoAvailable = 3,
      /// <summary>
      /// The specified server is unavailable.
      /// </summary>
      SpecifiedServerUnavailable = 4,
      /// <summary>
      /// The export required a connection that was lost.
      /// </summary>
      ConnectionLost = 5,
      /// <summary>
      /// At least a part of the export operation was made on an entity that was not found.
      /// </summary>
      EntityNotFound = 6,
      /// <summary>
      /// At least a part of the export operation was made on an entity declaring 
      /// that it was partially initialized (not all required components are present).
      /// </summary>
      MissingConfiguration = 7,
      /// <summary>
      /// Reserved value used to label generic errors.
      /// </summary>
      ErrorOccured = 8,
      /// <summary>
      /// The export requires a connection but there was no connection available because too much are already used.
      /// </summary>
      MaximumUnitPlaybackConnection = 9,
      /// <summary>
      /// The export requires a connection but there was no connection available because the playback capacity is reached.
      /// </summary>
      PlaybackCapacityReached = 10,
      /// <summary>
      /// The export requires more space than what is available in the target path. 
      /// </summary>
      NotEnoughSpace = 11,
      /// <summary>
      /// A path where export was to be stored is no longer valid.  This mainly regards to NAS and network drive
      /// paths used by the export.
      /// </summary>
      NoPathAvailable = 12,
      /// <summary>
      /// The export is partially completed. 
      /// </summary>
      PartiallySuccessful = 13,
      /// <summary>
      /// Error while creating the export file. This can be due to the directory being read only or some antivirus software locking the directory.
      /// </summary>
      ErrorFileCreation = 14,
      /// <summary>
      /// Error while allocating space to the export files. This can be due to not enough contiguous space.
      /// </summary>
      ErrorFileAllocation = 15,
      /// <summary>
      /// Path is too long.
      /// </summary>
      ErrorPathTooLong = 16,
      /// <summary>
      /// Access to directory denied.
      /// </summary>
      ErrorNoWriteAccess = 17,
      /// <summary>
      /// These values are persisted numbers, so they must never be renumbered. Gaps in the
      /// numbering, such as 40, are intended.
      /// </summary>
      ErrorNoSessionDescriptor = 18,
      /// <summary>
      /// The error raised when the sequence list could not be obtained.
      /// </summary>
      ErrorGettingSequenceList = 19,
      /// <summary>
      /// The export is (partially/totally) terminated early because RTSP session initialization failed.
      /// </summary>
      ErrorRTSPSession = 20,
      /// <summary>
      /// The export is (partially/totally) terminated early because playback source is deleted.
      /// </summary>
      ErrorPlaybackSourceDeleted = 21,
      /// <summary>
      /// The export is (partially/totally) terminated early because of some unhandled exceptions.
      /// </summary>
      ErrorExportUnhandledException = 22,
      /// <summary>
      /// An error occured while exporting a legacy video file stored on an external drive. The file might contain encrypted sequences, unencrypt it before trying to export it again.
      /// </summary>
      ErrorLegacyExportAllSequenceEncrypted = 23,
      /// <summary>
      /// The secure counterpart of ErrorRTSPSession.
      /// </summary>
      ErrorRTSPSecureSession = 24,
      /// <summary>
      /// The export has started.
      /// </summary>
      ExportStarted = 40,
   }
}
