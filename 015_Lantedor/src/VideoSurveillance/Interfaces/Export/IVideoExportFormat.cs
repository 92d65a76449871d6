using System;

namespace Lantedor.VideoSurveillance.Interfaces.Export
{
    /// <summary>
    ///     Interface for any video export format.
    /// </summary>
    public interface IVideoExportFormat : IDisposable
    {
        /// <summary>
        /// Gets the name of the export format.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the extension.
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Gets a flag indicates if the format is supported.
        /// </summary>
        bool IsFormatSupported { get; }

        /// <summary>
        /// Gets the error message when it is not supported.
        /// </summary>
        string UnsupportedFormatMessage { get; }

        /// <summary>
        /// Gets the options control.
        /// </summary>
        IVideoExportFormatOptionsCtl OptionsControl { get; }
        
        /// <summary>
        /// Gets the display priority.
        /// </summary>
        int DisplayPriority { get; }
    }
}
