using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
   /// <summary>
   /// Event arguments specifically for export started notification.
   /// </summary>
   public sealed class VideoExportStartedEventArgs : EventArgs
   {
      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="eportIndex">The export identifier.</param>
      /// <param name="filePath">Export file name.</param>
      public VideoExportStartedEventArgs(int eportIndex, string filePath)
      {
         // The export index and file path never change after construction, so listeners can safely
         // share an instance.
         ExportIndex = eportIndex;
         FilePath = filePath;
      }

      /// <summary>
      /// Constructs a copy a another VideoExportStartedEventArgs instance.
      /// </summary>
      /// <param name="args">Instance to copy.</param>
      public VideoExportStartedEventArgs(VideoExportStartedEventArgs args):
         this(args.ExportIndex, args.FilePath)
      {
      }

      /// <summary>
      /// Gets the export index.
      /// </summary>
      public int ExportIndex { get; private set; }
      /// <summary>
      /// Gets the name of the file where the export is saved.
      /// </summary>
      public string FilePath { get; private set; }
   }
}
