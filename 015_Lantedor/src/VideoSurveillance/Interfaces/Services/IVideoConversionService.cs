using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoConversionService.ConversionCompleted"/> event of an <see cref="IVideoConversionService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void ConversionCompletedEventHandler(object sender, ConversionCompletedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoConversionService.ConversionStarted"/> event of an <see cref="IVideoConversionService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void ConversionStartedEventHandler(object sender, ConversionStartedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoConversionService.ConversionStatisticsReceived"/> event of an <see cref="IVideoConversionService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void ConversionStatisticsReceivedEventHandler(object sender, ConversionStatisticsReceivedEventArgs e);

    /// <summary>
    /// Represents an object that can convert files to other file {extension, codec, …} formats.
    /// </summary>
    public interface IVideoConversionService : IService, IWorkspaceExtension
    {
        #region Events

        /// <summary>
        /// Occurs when a file conversion completes.
        /// </summary>
        /// <remarks>
        /// Occurring this event does not imply that <see cref="IVideoConversionService.ConversionsCompleted"/> event will also occur;
        /// more file conversions may exist.
        /// </remarks>
        event ConversionCompletedEventHandler ConversionCompleted;

        /// <summary>
        /// Occurs when a file conversion starts.
        /// </summary>
        event ConversionStartedEventHandler ConversionStarted;
        /// <summary>
        /// Occurs when statistics information of the conversion is received.
        /// </summary>
        event ConversionStatisticsReceivedEventHandler ConversionStatisticsReceived;

        /// <summary>
        /// Occurs when all requested file conversions complete.
        /// </summary>
        event EventHandler ConversionsCompleted;

        /// <summary>
        /// Occurs when the first file conversion starts.
        /// </summary>
        /// <remarks>
        /// Occurring this event does not imply that all requested file conversions have completed;
        /// more file conversions may exist and more <see cref="IVideoConversionService.ConversionStarted"/> events may occur.
        /// </remarks>
        event EventHandler ConversionsStarted;

        /// <summary>
        /// Occurs when the <see cref="FileConversions"/> list of file conversions is changed.
        /// </summary>
        event EventHandler ConversionChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets a list of file conversions.
        /// </summary>
        ReadOnlyObservableCollection<IVideoFileConversion> FileConversions { get; }

        /// <summary>
        /// Gets a value indicating whether a file conversion is in progress.
        /// </summary>
        bool IsConverting { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Converts files to new formats.
        /// </summary>
        /// <param name="fileConversions">A list of file conversion requests.</param>
        void Convert(IList<IVideoFileConversion> fileConversions);

        /// <summary>
        /// Cancels running file conversions.
        /// </summary>
        /// <param name="fileConversions">A list of file conversion requests.</param>
        void CancelConversions(IList<IVideoFileConversion> fileConversions);

        /// <summary>
        /// Clears all or just the specified file conversion requests from this object.
        /// Deletes target output files.
        /// All or the specified file conversion requests must have already completed.
        /// Uncompleted file conversion requests are not removed by this method.
        /// </summary>
        void ClearConversions();

        /// <summary>
        /// Clears all or just the specified file conversion requests from this object.
        /// Deletes target output files.
        /// All or the specified file conversion requests must have already completed.
        /// Uncompleted file conversion requests are not removed by this method.
        /// </summary>
        /// <param name="fileConversions">A list of file conversion requests. May be <see langword="null"/> in which case clears all completed file conversion requests.</param>
        void ClearConversions(IList<IVideoFileConversion> fileConversions);

        /// <summary>
        /// Runs the new conversion dialog with chosen files.
        /// </summary>
        /// <param name="files">List of file to convert in the dialog. <see langword="null"/> is allowed.</param>
        void ShowConversionSettingsDialog(IList<IVideoFile> files);

        /// <summary>
        /// Runs the new conversion dialog with a chosen sequence.
        /// </summary>
        /// <param name="sequence">Sequence to convert in the dialog. <see langword="null"/> is allowed.</param>
        void ShowConversionSettingsDialog(IVideoExportSequence sequence);

        /// <summary>
        /// Runs the dialog to show the conversion progress. should be call at the end of the export to show 
        /// the conversion progress
        /// </summary>
        void ShowConversionDialog();

        /// <summary>
        /// Gets the settings ctrl.  Used in the Conversion setting dialog 
        /// </summary>
        IVideoConversionSettingsCtl GetConversionSettingsCtl();
        #endregion Methods
    }
}
