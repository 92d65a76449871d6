using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    #region Delegate

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoExportService.ExportStarted"/> event of an <see cref="IVideoExportService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void ExportStartedEventHandler(object sender, VideoExportStartedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoExportService.ExportCompleted"/> event of an <see cref="IVideoExportService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void ExportCompletedEventHandler(object sender, VideoExportCompletedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoExportService.ExportStatisticsReceived"/> event of an <see cref="IVideoExportService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void ExportStatisticsReceivedEventHandler(object sender, VideoExportStatisticsReceivedEventArgs e);

    #endregion Delegate

    /// <summary>
    /// Represents an object that export one or more sequences.
    /// </summary>
    public interface IVideoExportService : IService, IWorkspaceExtension
    {
        #region Event

        /// <summary>
        /// Occurs when the <see cref="Sequences"/> list of export sequence requests is changed.
        /// </summary>
        event EventHandler ExportChanged;

        /// <summary>
        /// Occurs when an export session starts.
        /// </summary>
        event ExportStartedEventHandler ExportStarted;

        /// <summary>
        /// Occurs when an export session completes.
        /// </summary>
        event ExportCompletedEventHandler ExportCompleted;

        /// <summary>
        /// Occurs when statistics information of the export session complete.
        /// </summary>
        event ExportStatisticsReceivedEventHandler ExportStatisticsReceived;

        /// <summary>
        /// Occurs when all requested export sequence complete.
        /// </summary>
        event EventHandler ExportProcessCompleted;

        /// <summary>
        /// Occurs when conversion has started.
        /// </summary>
        event ConversionStartedEventHandler ConversionStarted;

        /// <summary>
        /// Occurs when conversion has completed. To check if errors occured, call 
        /// GetErrors() on the exports remaining in the service. 
        /// </summary>
        event ConversionCompletedEventHandler ConversionCompleted;

        /// <summary>
        /// Occurs when conversion statistics are received.
        /// </summary>
        event ConversionStatisticsReceivedEventHandler ConversionStatisticsReceived;

        /// <summary>
        /// Occurs when the encryption has begun.
        /// </summary>
        event EncryptionStartedEventHandler EncryptionStarted;

        /// <summary>
        /// Occurs when encryption has completed. To check if errors occured, call 
        /// GetErrors() on the exports remaining in the service. 
        /// </summary>
        event EncryptionCompletedEventHandler EncryptionCompleted;

        /// <summary>
        /// Occurs when encryption statistics are received.
        /// </summary>
        event EncryptionStatisticsReceivedEventHandler EncryptionStatisticsReceived;
        #endregion Event

        #region Property

        /// <summary>
        /// Gets the list of sequence requests.
        /// </summary>
        ReadOnlyObservableCollection<IVideoExportSequence> Sequences { get; }

        /// <summary>
        /// Gets a value indicating whether there are any export formats.
        /// </summary>
        bool HasExportFormats { get; }

        /// <summary>
        /// Gets a value indicating whether an export is in progress.
        /// </summary>
        bool IsExportInProgress { get; }

        /// <summary>
        /// Gets a value indicating whether the bit rate is available for this system. 
        /// </summary>
        bool IsBitRateAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the frame rate is available for this system. 
        /// </summary>
        bool IsFrameRateAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the progress is available for this system. 
        /// </summary>
        bool IsProgressAvailable { get; }

        #endregion Property

        #region Methods

        /// <summary>
        /// Gets a list of supported video export format.
        /// </summary>
        /// <returns>A list of supported video export format.</returns>
        List<IVideoExportFormat> GetSupportedVideoExportFormat();

        /// <summary>
        /// Builds the export 
        /// </summary>
        /// <param name="content">content to export.</param>
        /// <param name="thumbnail">Thumbnail to export.</param>
        ///<returns>Export sequence built</returns>
        IVideoExportSequence BuildVideoExportSequence(IContent content, BitmapSource thumbnail);

        /// <summary>
        /// Builds the export 
        /// </summary>
        /// <param name="camera">Camera link to this export</param>
        /// <param name="archiveSource">Archive source to use</param>
        /// <param name="begin">Begin time of sequence </param>
        /// <param name="end">Endtime of sequence </param>
        ///<returns>Export sequence built</returns>
        IVideoExportSequence BuildVideoExportSequence(Guid camera, Guid archiveSource, DateTime begin, DateTime end);

        /// <summary>
        /// Cancels running exports.
        /// </summary>
        /// <param name="exports">List of export indexes.</param>
        /// <param name="deleteFiles">Whether to delete the exported files.</param>
        void CancelExports(IList<int> exports, bool deleteFiles);

        /// <summary>
        /// Cancels running exports.
        /// </summary>
        /// <param name="exportContexts">List of export identified through their unique context.</param>
        /// <param name="deleteFiles">Whether to delete the exported files.</param>
        void CancelExports(IList<string> exportContexts, bool deleteFiles);

        /// <summary>
        /// Clears the list of requests from this object.
        /// All or the specified completed requests are deleted. 
        /// Uncompleted requests are not removed by this method.
        /// </summary>
        /// <param name="sequences">List of sequences to be removed. May be <see langword="null"/> in which case clears all completed export sessions.</param>
        void ClearExports(IList<IVideoExportSequence> sequences);

        /// <summary>
        /// Exports all sequences from the list to the file system
        /// </summary>
        /// <param name="sequences">The list of sequence to export</param>
        void Export(IList<IVideoExportSequence> sequences);

        /// <summary>
        /// Shows the video export dialog to export one or more video sequences
        /// </summary>
        /// <param name="sequences">The sequences to export in the dialog. <see langword="null"/> Is allowed.</param>
        /// <returns>Return true if the command was executed, false if the exports were cancelled.</returns>
        bool ShowVideoExportDialog(IList<IVideoExportSequence> sequences);

        /// <summary>
        /// Shows the video export dialog to export one or more video sequences
        /// </summary>
        /// <param name="sequences">The sequences to export in the dialog. <see langword="null"/> Is allowed.</param>
        /// <param name="packageName">Name of the package inside the settings. <see langword="null"/> Is allowed (User will have to choose it's own path</param>
        /// <returns>Return true if the command was executed, false if the exports were cancelled.</returns>
        bool ShowVideoExportDialog(IList<IVideoExportSequence> sequences, string packageName);

        /// <summary>
        /// Shows the video export dialog to export one or more video sequences
        /// </summary>
        /// <param name="sequences">The sequences to export in the dialog. <see langword="null"/> Is allowed.</param>
        /// <param name="packageName">Name of the package inside the settings. <see langword="null"/> Is allowed (User will have to choose it's own path</param>
        /// <param name="isIncident">True if it is part of an incident</param>
        /// <param name="description">Description</param>
        bool ShowVideoExportDialog(IList<IVideoExportSequence> sequences, string packageName, bool isIncident, string description);

        #endregion Methods
    }
}
