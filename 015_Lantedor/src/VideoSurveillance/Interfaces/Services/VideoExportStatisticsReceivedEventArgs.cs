using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
   /// <summary>
   /// Event arguments specifically for export statistics notification.
   /// </summary>
   public sealed class VideoExportStatisticsReceivedEventArgs : EventArgs
   {
      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="eportIndex">The export identifier.</param>
      /// <param name="bitRate">The current "input" bit rate.</param>
      /// <param name="percentComplete">The percentage of completion for this export.</param>
      /// <param name="frameRate">The current "Input" frame rate.</param>
      /// <param name="totalBytesTransfered">The number of bytes transfered.</param>
      /// <param name="context">The targeted sequence</param>
      /// <remarks>
      /// We're adding one constructor extra to provide a way for specific system component to leverage the addition of one or more 
      /// context to the arguments in order to manage multiple sequence export workers
      /// </remarks>
      public VideoExportStatisticsReceivedEventArgs(int eportIndex, double bitRate, double percentComplete, double frameRate, long totalBytesTransfered, string context)
      {
         // Main constructor; the other constructors chain here. ExportPercentComplete is stored as
         // given, with no check that it falls within 0 to 100.
         ExportIndex = eportIndex;
         BitRate = bitRate;
         ExportPercentComplete = percentComplete;
         FrameRate = frameRate;
         TotalBytesTransfered = totalBytesTransfered;
         // Context has a public setter, so it is the only value that can change after
         // construction.
         Context = context;
      }

      /// <summary>
      /// Same as the full constructor, with Context set to string.Empty instead of null.
      /// </summary>
      public VideoExportStatisticsReceivedEventArgs(int eportIndex, double bitRate, double percentComplete, double frameRate, long totalBytesTransfered)
         : this(eportIndex, bitRate, percentComplete, frameRate, totalBytesTransfered, string.Empty)
      {
      }

      /// <summary>
      /// Constructs a copy a another VideoExportStatisticsReceivedEventArgs instance.
      /// </summary>
      /// <param name="args">Instance to copy.</param>
      public VideoExportStatisticsReceivedEventArgs(VideoExportStatisticsReceivedEventArgs args):
         this(args.ExportIndex, args.BitRate, args.ExportPercentComplete, args.FrameRate, args.TotalBytesTransfered, args.Context)
      {
      }

      /// <summary>
      /// Gets the bit rate associated with the last export event.
      /// </summary>
      public double BitRate { get; private set; }
      /// <summary>
      /// Gets the export identifier;
      /// </summary>
      public int ExportIndex { get; private set; }
      /// <summary>
      /// Gets the % of the export completed (as a percentage value)
      /// </summary>
      public double ExportPercentComplete { get; private set; }
      /// <summary>
      /// Gets the frame rate associated with the last export event.
      /// </summary>
      public double FrameRate { get; private set; }
      /// <summary>
      /// Gets the total number of bytes transfered at the time of the event was notified.
      /// </summary>
      public long TotalBytesTransfered { get; private set; }
      /// <summary>
      /// Allows additional information to be passed in arguments and used by the event listener (see remarks)
      /// </summary>
      /// <remarks>
      /// We're adding this property to provide a way for specific system component to leverage the addition of one or more 
      /// context to the arguments in order to manage multiple sequence export workers
      /// </remarks>
      public string Context { get; set; }
   }
}
