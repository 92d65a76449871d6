using System;
using Lantedor;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Common.Interfaces.Convert
{
   /// <summary>
   /// A common abstraction of our video export data so that it can be more easily display in a UI.
   /// </summary>
   public interface IVideoFileConversion
   {
      /// <summary>
      /// Gets or sets the conversion options.
      /// </summary>
      IVideoConversionOptions ConversionOptions { get; set; }

      /// <summary>
      /// Gets or sets the destination path.
      /// </summary>
      string Destination { get; set; }

      /// <summary>
      /// Gets or sets the convedrsion action duration.
      /// </summary>
      TimeSpan Duration { get; set; }

      /// <summary>
      /// Gets or sets the conversion message.
      /// </summary>
      string ErrorMessage { get; set; }

      /// <summary>
      /// Gets or sets the conversion completed file path.
      /// </summary>
      string FilePath { get; set; }

      /// <summary>
      /// Gets or sets the conversion progression percentage.
      /// </summary>
      double Progress { get; set; }

      /// <summary>
      /// Gets or sets the conversion completed file size.
      /// </summary>
      string Size { get; set; }

      /// <summary>
      /// Gets or sets the conversion Source file path.
      /// </summary>
      string SourceFilePath { get; set; }

      /// <summary>
      /// Gets or sets the export state.
      /// </summary>
      VideoConversionState State { get; set; }

      /// <summary>
      /// Gets or sets the export status.
      /// </summary>
      string Status { get; set; }

      /// <summary>
      /// Gets or sets the export start time.
      /// </summary>
      DateTime StartTime { get; set; }

      /// <summary>
      /// Gets or sets the export end time.
      /// </summary>
      DateTime EndTime { get; set; }

      /// <summary>
      /// Gets or sets a boolean value indicating that this video file has been converted to G64 format
      /// </summary>
      bool? IsG64XConversion { get; set; }

      /// <summary>
      /// Marks a conversion to MP4. The value is nullable, so null can stand for "not yet known",
      /// as opposed to false.
      /// </summary>
      bool? IsMp4Conversion
      {
         get; set;
      }
      /// <summary>
      /// Gets or sets the camera timezone
      /// </summary>
      TimeZoneInfo CameraTimeZone { get; set; }
   }
}
