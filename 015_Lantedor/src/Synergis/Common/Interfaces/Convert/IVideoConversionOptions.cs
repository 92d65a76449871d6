using System;

namespace Lantedor.Synergis.Common.Interfaces.Convert
{
   /// <summary>
   /// Provides a commin API to access video export format options.
   /// </summary>
   public interface IVideoConversionOptions:ICloneable
   {
      /// <summary>
      /// Gets or sets the profile to apply for the conversion.
      /// </summary>
      Guid Profile { get; set; }

      /// <summary>
      /// Gets or sets a value indicating if the resulting video file should have the audio stream.
      /// </summary>
      bool ExportAudio { get; set; }

      /// <summary>
      /// Gets or sets a value indicating if the resulting video file should display the date and time.
      /// </summary>
      bool DisplayDateTime { get; set; }
   }
}
