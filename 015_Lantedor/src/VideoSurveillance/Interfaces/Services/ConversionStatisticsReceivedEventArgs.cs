namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;

    /// <summary>
    /// Progress report for one export request, matched to it by ExportIndex.
    /// </summary>
    public sealed class ConversionStatisticsReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the conversion percent complete.
        /// </summary>
        public double ConversionPercentComplete { get; private set; }

        /// <summary>
        /// Gets the export index associated with the request.
        /// </summary>
        /// <value>Returns the index.</value>
        public int ExportIndex { get; private set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public string Context { get; set; }

        public ConversionStatisticsReceivedEventArgs(int exportIndex, double percentComplete, string context)
        {
            this.ExportIndex = exportIndex;
            this.ConversionPercentComplete = percentComplete;
            this.Context = context;
        }

        /// <summary>
        /// Context defaults to an empty string, not null.
        /// </summary>
        public ConversionStatisticsReceivedEventArgs(int exportIndex, double percentComplete)
            : this(exportIndex, percentComplete, string.Empty)
        {
        }

        /// <summary>
        /// Makes a copy of another progress report; the source must not be null.
        /// </summary>
        public ConversionStatisticsReceivedEventArgs(ConversionStatisticsReceivedEventArgs args)
            : this(args.ExportIndex, args.ConversionPercentComplete, args.Context)
        {
        }
    }
}
