using System;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Event arguments specifically for directory copy statistics notification.
    /// </summary>
    public sealed class DirectoryCopyStatisticsReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new instance of this object.
        /// </summary>
        /// <param name="inputFilePath">Input file path</param>
        /// <param name="outputFilePath">Output file path.</param>
        /// <param name="percentComplete">The percentage of completion for this copy.</param>
        public DirectoryCopyStatisticsReceivedEventArgs(string inputFilePath, string outputFilePath, double percentComplete)
        {
            // Progress is reported per file: each event names one input file and one output file.
            InputFilePath = inputFilePath;
            OutputFilePath = outputFilePath;
            // The value is stored as given, with no check that it falls within 0 to 100.
            CopyPercentComplete = percentComplete;
        }

        /// <summary>
        /// Constructs a copy a another DirectoryCopyStatisticsReceivedEventArgs instance.
        /// </summary>
        /// <param name="args">Instance to copy.</param>
        public DirectoryCopyStatisticsReceivedEventArgs(DirectoryCopyStatisticsReceivedEventArgs args) :
         this(args.InputFilePath, args.OutputFilePath, args.CopyPercentComplete)
        {
        }

        /// <summary>
        /// Gets the input file path.
        /// </summary>
        public string InputFilePath { get; private set; }
        /// <summary>
        /// Gets the output file path.
        /// </summary>
        public string OutputFilePath { get; private set; }
        /// <summary>
        /// Gets the % of the copy completed (as a percentage value)
        /// </summary>
        public double CopyPercentComplete { get; private set; }
    }
}
