using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
   /// <summary>
   /// Event arguments specifically for directory copy started notification.
   /// </summary>
   public sealed class DirectoryCopyStartedEventArgs : EventArgs
   {
      /// <summary>
      /// Constructs a new instance of this object.
      /// </summary>
      /// <param name="inputDirectoryPath">Input directory path.</param>
      /// <param name="outputDirectoryPath">Output directory path.</param>
      public DirectoryCopyStartedEventArgs(string inputDirectoryPath, string outputDirectoryPath)
      {
         // Both paths are stored exactly as given, and no path check is done here.
         InputDirectoryPath = inputDirectoryPath;
         OutputDirectoryPath = outputDirectoryPath;
      }

      /// <summary>
      /// Constructs a copy a another DirectoryCopyStartedEventArgs instance.
      /// </summary>
      /// <param name="args">Instance to copy.</param>
      public DirectoryCopyStartedEventArgs(DirectoryCopyStartedEventArgs args) :
         this(args.InputDirectoryPath, args.OutputDirectoryPath)
      {
      }

      /// <summary>
      /// Gets the input directory path name.
      /// </summary>
      public string InputDirectoryPath { get; private set; }
      /// <summary>
      /// Gets the output directory path.
      /// </summary>
      public string OutputDirectoryPath { get; private set; }
   }
}
