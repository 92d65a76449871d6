namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;

    /// <summary>
    /// EventArgs for the event ExportCompleted.
    /// </summary>
    public class ExportCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the generated file name.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Creates a new instance of ExportCompletedEventArgs.
        /// </summary>
        /// <param name="filePath">File path of the exported video.</param>
        public ExportCompletedEventArgs(string filePath)
        {
            // The path is stored as given and not checked.
            this.FilePath = filePath;
        }
    }
}
