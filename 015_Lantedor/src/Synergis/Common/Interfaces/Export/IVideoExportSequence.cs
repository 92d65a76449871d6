using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.Interfaces.Export
{
   /// <summary>
   /// A common abstraction of our video export data so that it can be more easily display in a UI.
   /// </summary>
   /// <seealso cref="IVideoSequence"/>
   public interface IVideoExportSequence: IVideoContentSequence
   {
      /// <summary>
      /// The archive source that the footage is read from.
      /// </summary>
      IArchiveSource ArchiveSource { get; }
      /// <summary>
      /// The friendly name of the camera from which the footage was exported.
      /// </summary>
      string CameraName { get; }

      /// <summary>
      /// The UTC offset timezone of camera
      /// </summary>
      TimeZoneInfo CameraTimeZone { get; }

      /// <summary>
      /// A friendly description gives the user information about the exported footage.
      /// </summary>
      /// <example>"Export Footage From 12/10/2004 12:31:35 PM To 12/10/2004 12:32:00 PM"</example>
      string Description { get; set; }

      /// <summary>
      /// The destination where the footage will be exported
      /// </summary>
      string DestinationPath { get; set; }

      /// <summary>
      /// The duration of the footage that has been exported.
      /// </summary>
      /// <example>"11 seconds"</example>
      /// <seealso cref="TimeSpan" />
      string Duration { get; set; }

      /// <summary>
      /// Details about the error that occurred while the footage was exported if appliable.
      /// </summary>
      /// <example>"Not enough space on the destination path"</example>
      string ErrorDescription { get; set; }

      /// <summary>
      /// The GUID of the camera from which the footage was exported.
      /// </summary>
      Guid ExternalCameraGuid { get; }

      /// <summary>
      /// The path to the file where the footage will be saved.
      /// </summary>
      string FilePath { get; set; }

      /// <summary>
      /// Indicates whether there was a problem exporting this piece of footage.
      /// </summary>
      bool HasError { get; }

      /// <summary>
      /// Indicates whether the video export has been started.
      /// </summary>
      bool IsStarted { get; }

      /// <summary>
      /// The duration of the footage that will be exported.
      /// </summary>
      TimeSpan Length { get; }

      /// <summary>
      /// Additional options specifying the behavior of the export.
      /// </summary>
      IVideoExportFormatOptions Options { get; set; }

      /// <summary>
      /// The progression percentage (0-100) of the export job.
      /// </summary>
      /// <example>67</example>
      double Progress { get; set; }

      /// <summary>
      /// The state of the export for internal use. You can think of this property as an "upgraded" status label.
      /// </summary>
      VideoExportState State { get; set; }

      /// <summary>
      /// How far along the footage is in the export process.
      /// </summary>
      /// <example>"Progressing 67%..."</example>
      string Status { get; set; }

      /// <summary>
      /// Separate states track the conversion, encryption and export stages of the same sequence.
      /// </summary>
      VideoConversionState VideoConversionState { get; set; }

      VideoEncryptionStatus VideoEncryptionStatus { get; set; }


      /// <summary>
      /// Also typed as VideoExportState, and held apart from State.
      /// </summary>
      VideoExportState VideoExportState { get; set; }

      /// <summary>
      /// Package data carried as a string.
      /// </summary>
      string PackageData { get; set; }
      /// <summary>
      /// Gets or sets the export filename.
      /// </summary>
      string ExportFileName { get; set; }

      /// <summary>
      /// Returns true if file rename is allowed. E.g. if the display of the already existing 
      /// file name is not allowed according to privileges.
      /// </summary>
      bool IsFileRenameAllowed { get; }

      /// <summary>
      /// The child sequences of this sequence.
      /// </summary>
      List<IVideoExportSequence> SubSequences { get; set; }

      /// <summary>
      /// Read-only flag for an incident export.
      /// </summary>
      bool IsIncident { get; }
 
      /// <summary>
      /// Flag for a sequential export.
      /// </summary>
      bool IsSequential { get; set; }

      /// <summary>
      /// The id of the tile this sequence is linked to.
      /// </summary>
      int TileId { get; set; }

    
      /// <summary>
      /// Read-only flag telling whether this sequence is a video file conversion.
      /// </summary>
      bool IsVideoFileConversion { get; }
   
      /// <summary>
      /// Settable flag for a G64X video file conversion.
      /// </summary>
      bool IsG64XVideoFileConversion { get; set; }

      /// <summary>
      /// Set when the sequence covers more than one camera.
      /// </summary>
      bool HasMultipleCamera { get; set; }

      /// <summary>
      /// Controls whether a notification is shown for this sequence.
      /// </summary>
      bool DisplayNotification { get; set; }


      /// <summary>
      /// A free text context, like the Context carried by the export event arguments.
      /// </summary>
      string Context { get; set; }
   }
}
