using System;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
   /// <summary>
   /// Event arguments specifically for export completed notification.
   /// </summary>
   public sealed class VideoExportCompletedEventArgs : ExportCompletedEventArgs
   {
      /// <summary>
      /// Main constructor; the other constructors chain here. The base class keeps the file path,
      /// and this class keeps the export fields. SequenceContext is the only property that can be
      /// changed after construction.
      /// </summary>
      public VideoExportCompletedEventArgs(int exportIndex, TimeSpan exportTimeSpan, string filePath, VideoExportState state, string errorDescription, string context)
         : base(filePath)
      {
         // The index lets a listener match this completion to the started and statistics events
         // that carry the same index.
         ExportIndex = exportIndex;
         ExportDuration = exportTimeSpan;
         State = state;
         // The shorter overloads pass string.Empty here, so a listener gets an empty string rather
         // than null when no error is given.
         ErrorDescription = errorDescription;
         // The overloads without a context pass string.Empty. The setter can replace this value
         // after the event is built.
         SequenceContext = context;
      }
      
      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="exportIndex">Export identifier.</param>
      /// <param name="exportTimeSpan">Duration of the export.</param>
      /// <param name="filePath">Export file name.</param>
      /// <param name="state">How the export completed.</param>
      /// <param name="errorDescription">Description of the error if applicable. This will be empty unless the state is not "Successful".</param>
      public VideoExportCompletedEventArgs(int exportIndex, TimeSpan exportTimeSpan, string filePath, VideoExportState state, string errorDescription)
         : this(exportIndex, exportTimeSpan, filePath, state, errorDescription, string.Empty)
      {
      }

      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="exportIndex">Export identifier.</param>
      /// <param name="exportTimeSpan">Duration of the export.</param>
      /// <param name="filePath">Export file name.</param>
      /// <param name="state">How the export completed.</param>
      public VideoExportCompletedEventArgs(int exportIndex, TimeSpan exportTimeSpan, string filePath, VideoExportState state)
         : this(exportIndex, exportTimeSpan, filePath, state, string.Empty)
      {
      }

      /// <summary>
      /// Constructs a copy a another VideoExportCompletedEventArgs instance.
      /// </summary>
      /// <param name="args">Instance to copy.</param>
      public VideoExportCompletedEventArgs(VideoExportCompletedEventArgs args)
         : this(args.ExportIndex, args.ExportDuration, args.FilePath, args.State, args.ErrorDescription, args.SequenceContext)
      {
      }
      /// <summary>
      /// Gets the description of the error (if applicable).
      /// </summary>
      public string ErrorDescription { get; private set; }
      /// <summary>
      /// Gets the duration of the export.
      /// </summary>
      public TimeSpan ExportDuration { get; private set; }
      /// <summary>
      /// Gets the export identifier.
      /// </summary>
      public int ExportIndex { get; private set; }
      /// <summary>
      /// Gets the export worker state when the last event was sent.
      /// </summary>
      public VideoExportState State { get; private set; }
      /// <summary>
      /// Allows additional information to be passed in arguments and used by the event listener (see remarks)
      /// </summary>
      /// <remarks>
      /// We're adding this set method to provide a way for specific system component to leverage the addition of one or more 
      /// context to the arguments in order to manage multiple sequence export workers
      /// </remarks>
      public string SequenceContext { get; set; }
   }
}
