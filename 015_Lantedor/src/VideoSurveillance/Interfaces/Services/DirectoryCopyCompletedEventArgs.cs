using System;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
   /// <summary>
   /// Event arguments specifically for directory copy completed notification.
   /// </summary>
   public sealed class DirectoryCopyCompletedEventArgs : ExportCompletedEventArgs
   {
      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="exportTimeSpan">Duration of the export.</param>
      /// <param name="filePath">Export file name.</param>
      /// <param name="state">How the export completed.</param>
      /// <param name="errorDescription">Description of the error if applicable. This will be empty unless the state is not "Successful".</param>
      public DirectoryCopyCompletedEventArgs(TimeSpan exportTimeSpan, string filePath, DirectoryCopyState state, string errorDescription)
         : base(filePath)
      {
         // The base class keeps the file path. This class keeps only the duration, the state and
         // the error text.
         CopyDuration = exportTimeSpan;
         State = state;
         // The shorter overload passes string.Empty, so ErrorDescription is empty rather than null
         // when no error is given.
         ErrorDescription = errorDescription;
      }

      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="exportTimeSpan">Duration of the export.</param>
      /// <param name="filePath">Export file name.</param>
      /// <param name="state">How the export completed.</param>
      public DirectoryCopyCompletedEventArgs(TimeSpan exportTimeSpan, string filePath, DirectoryCopyState state)
         : this(exportTimeSpan, filePath, state, string.Empty)
      {
      }

      /// <summary>
      /// Constructs a copy a another DirectoryCopyCompletedEventArgs instance.
      /// </summary>
      /// <param name="args">Instance to copy.</param>
      public DirectoryCopyCompletedEventArgs(DirectoryCopyCompletedEventArgs args)
         : this(args.CopyDuration, args.FilePath, args.State, args.ErrorDescription)
      {
      }
      /// <summary>
      /// Gets the description of the error (if applicable).
      /// </summary>
      public string ErrorDescription { get; private set; }
      /// <summary>
      /// Gets the duration of the copy.
      /// </summary>
      public TimeSpan CopyDuration { get; private set; }

      /// <summary>
      /// Gets the copy state when the last event was sent.
      /// </summary>
      public DirectoryCopyState State { get; private set; }
   }
}
