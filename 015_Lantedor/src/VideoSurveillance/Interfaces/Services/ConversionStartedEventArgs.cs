namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    using System;

    /// <summary>
    /// Event data raised when a conversion request begins; ExportIndex matches the later statistics
    /// and completion events.
    /// </summary>
    public sealed class ConversionStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the index associated with the conversion request that has just begun.
        /// </summary>
        public int ExportIndex { get; private set; }

        /// <summary>
        /// Gets the output directory where all generated media files will be.
        /// </summary>
        public string FilePath { get; private set; }
        
        public ConversionStartedEventArgs(int exportIndex, string filePath)
        {
            this.ExportIndex = exportIndex;
            this.FilePath = filePath;
        }
    }
}
