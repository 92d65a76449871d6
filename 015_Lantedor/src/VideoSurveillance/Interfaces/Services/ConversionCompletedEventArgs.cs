namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;
    using System.Collections.Generic;

    using Lantedor.Synergis.Common.Interfaces.Services;

    /// <summary>
    /// Represents arguments associated with IVideoConversion.CaptureCompleted
    /// </summary>
    public class ConversionCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the duration from the event request to the event completion.
        /// </summary>
        public TimeSpan Duration { get; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// Gets the error details Exception
        /// </summary>
        public Exception ExceptionDetails { get; }

        /// <summary>
        /// Gets the completed converion index.
        /// </summary>
        public int ExportIndex { get; }

        /// <summary>
        /// Gets the conversion state.
        /// </summary>
        public VideoConversionState State { get; }

        /// <summary>
        /// Gets the files generated from the export.
        /// Since JPEG export can have more than one output file.
        /// </summary>
        public List<string> Filenames { get; }

        /// <summary>
        /// Constructor initializing state
        /// </summary>
        /// <param name="state">Video conversion state</param>
        public ConversionCompletedEventArgs(VideoConversionState state)
        {
            // With only the state given, the error fields are null, Duration and ExportIndex are
            // zero and Filenames is empty.
            this.State = state;
            this.Filenames = new List<string>();
        }

        /// <summary>
        /// Constructor initializing all parameters
        /// </summary>
        /// <param name="state">Video conversion state</param>
        /// <param name="exception">Error message</param>
        /// <param name="errorMessage">specialized ErrorMessage</param>
        /// <param name="duration">Conversion duration</param>
        /// <param name="exportIndex">conversion index</param>
        /// <param name="filenames">List of generated file names</param>
        public ConversionCompletedEventArgs(
            VideoConversionState state,
            Exception exception,
            string errorMessage,
            TimeSpan duration,
            int exportIndex,
            List<string> filenames) : this(state)
        {
            this.ExceptionDetails = exception;
            this.ErrorMessage = errorMessage;
            this.ExportIndex = exportIndex;
            this.Duration = duration;
            // A null file list becomes an empty list, so Filenames is never null.
            this.Filenames = filenames ?? new List<string>();
        }
    }
}
