using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Video;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Services;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    #region Delegate

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoService.EncryptionStarted"/> event of an <see cref="IVideoService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void EncryptionStartedEventHandler(object sender, EncryptionStartedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoService.EncryptionCompleted"/> event of an <see cref="IVideoService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void EncryptionCompletedEventHandler(object sender, EncryptionCompletedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoService.EncryptionStatisticsReceived"/> event of an <see cref="IVideoService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void EncryptionStatisticsReceivedEventHandler(object sender, EncryptionStatisticsReceivedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoService.DecryptionStarted"/> event of an <see cref="IVideoService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void DecryptionStartedEventHandler(object sender, DecryptionStartedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoService.DecryptionCompleted"/> event of an <see cref="IVideoService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void DecryptionCompletedEventHandler(object sender, DecryptionCompletedEventArgs e);

    /// <summary>
    /// Represents the method that will handle of the <see cref="IVideoService.DecryptionStatisticsReceived"/> event of an <see cref="IVideoService"/>.
    /// </summary>
    /// <param name="sender">The object where the event handler is attached.</param>
    /// <param name="e">The event data.</param>
    public delegate void DecryptionStatisticsReceivedEventHandler(object sender, DecryptionStatisticsReceivedEventArgs e);

    #endregion 

    /// <summary>
    /// Represents an object that controls the display and export of audio/video streams.
    /// </summary>
    public interface IVideoService : IService, IWorkspaceExtension
    {
        #region Event

        /// <summary>
        /// Occurs when the benchmark test is in progress and its percentage was updated. 
        /// </summary>
        event EventHandler<int> BenchmarkTestProgressChanged;

        /// <summary>
        /// Occurs when a encryption session has begun.
        /// </summary>
        event EncryptionStartedEventHandler EncryptionStarted;

        /// <summary>
        /// Occurs when the encryption has completed. To check if errors occurred, call 
        /// GetErrors() on the encryptions remaining in the service. 
        /// </summary>
        event EncryptionCompletedEventHandler EncryptionCompleted;

        /// <summary>
        /// Occurs when encryption statistics are received.
        /// </summary>
        event EncryptionStatisticsReceivedEventHandler EncryptionStatisticsReceived;

        /// <summary>
        /// Occurs when a decryption session has begun.
        /// </summary>
        event DecryptionStartedEventHandler DecryptionStarted;

        /// <summary>
        /// Occurs when the decryption has completed. To check if errors occurred, call 
        /// GetErrors() on the decryptions remaining in the service. 
        /// </summary>
        event DecryptionCompletedEventHandler DecryptionCompleted;

        /// <summary>
        /// Occurs when decryption statistics are received.
        /// </summary>
        event DecryptionStatisticsReceivedEventHandler DecryptionStatisticsReceived;
        #endregion Event

        #region Property

        /// <summary>
        /// Gets a value indicating whether a encryption is in progress.
        /// </summary>
        bool IsEncrypting { get; }

        /// <summary>
        /// Gets a value indicating whether a decryption is in progress.
        /// </summary>
        bool IsDecrypting { get; }
        
        /// <summary>
        /// Gets a value indicating whether a benchmark test should be performed.
        /// </summary>
        bool IsBenchmarkTestRequired { get; }

        /// <summary>
        /// Gets a value indicating <see cref="IAnalogMonitorController"/>.
        /// </summary>       
        IAnalogMonitorController AnalogMonitorController { get; }

        /// <summary>
        /// Gets a value indicating where general caching for camera is enabled or not.
        /// </summary>
        bool LiveCachingEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether the video cache is available.
        /// </summary>
        bool? IsVideoCacheAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether all cameras can grant permission.
        /// </summary>
        bool IsGrantingVideoPermissionAvailable { get; }

        /// <summary>
        /// Gets or sets a value indicating whether have a display statistics (monitoring) or not.
        /// </summary>
        bool DisplayStatistics { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether have an auto seeking (absolute search)  or not.
        /// </summary>
        bool AutoSeek { get; set; }

        /// <summary>
        /// Gets a value indicating whether the hardware acceleration is supported or not.
        /// </summary>
        bool IsHardwareAccelerationSupported { get; }

        #endregion Property

        #region Method

        /// <summary>
        /// Shows the dialog to grant video permission.
        /// </summary>
        void ShowGrantVideoPermissionDlg();

        /// <summary>
        /// Shows the dialog to grant video permission of the given video resource guids
        /// </summary>
        /// <param name="sequences">List of <see cref="IVideoContentSequence"/> to grand permission</param>
        void ShowGrantVideoPermissionDlg(IList<IVideoContentSequence> sequences);

        /// <summary>
        /// Returns whether an element in the file system is encrypted or not.
        /// </summary>
        /// <param name="filePath">Path to the file.</param>
        /// <returns>True if encrypted.</returns>
        bool IsEncrypted(String filePath);

        /// <summary>
        /// Encrypt a media file.
        /// </summary>
        /// <param name="filePaths">Files to be encrypted.</param>
        void Encrypt(IList<String> filePaths);

        /// <summary>
        /// Encrypt a media file using a specific encryption key.
        /// </summary>
        /// <param name="filePaths">Files to be encrypted.</param>
        /// <param name="encryptionKey">Media encryption key.</param>
        void Encrypt(IList<String> filePaths, String encryptionKey);

        /// <summary>
        /// Assigns the encryption status to error string
        /// This is used for encryption, if some video files need to be encrypted
        /// in worker thread, then get error warning is show to user
        /// </summary>
        /// <param name="status">the encryption or decrytion status</param>
        /// <returns>error string</returns>
        string GetErrorString(VideoEncryptionStatus status);

        /// <summary>
        /// Decrypts encrypted media files.
        /// </summary>
        /// <remarks>An encryption key must have been already created using IVideoSvc.CreateEncryptionKey(String) or one of its overloads.</remarks>
        /// <param name="filePaths">Files to be decrypted.</param>
        void Decrypt(IList<String> filePaths);

        /// <summary>
        /// Decrypts encrypted media files using the specified encryption key.
        /// </summary>
        /// <param name="filePaths">Files to be decrypted.</param>
        /// <param name="encryptionKey">Media encryption key.</param>
        void Decrypt(IList<String> filePaths, String encryptionKey);

        /// <summary>
        /// Cancels active encryptions
        /// </summary>
        /// <param name="indexes">Index of the encryptions to cancel</param>
        void CancelEncryptions(IList<int> indexes);

        /// <summary>
        /// Cancels active decryptions
        /// </summary>
        /// <param name="indexes">Index of the decryptions to cancel</param>
        void CancelDecryptions(IList<int> indexes);
        
        /// <summary>
        /// Display the live camera (same as in dispatch mode)
        /// </summary>
        /// <param name="cameraGuid">Camera to display.</param>
        void ShowLiveCamera(Guid cameraGuid);

        /// <summary>
        /// Display the live camera (same as in dispatch mode) and return the window itself
        /// </summary>
        /// <param name="cameraGuid">Camera to display.</param>
        Window ShowLiveCameraAndReturnWindow(Guid cameraGuid);

        /// <summary>
        /// Displays the vault.
        /// </summary>
        void ShowVault();

        /// <summary>
        /// Displays the vault using the filename.
        /// </summary>
        void ShowVault(string filename);

        /// <summary>
        /// Shows a popup for benchmark test if required
        /// </summary>
        void ShowBenchmarkTestPopup();

        /// <summary>
        /// Runs the benchmark test in background
        /// </summary>
        Task<BenchmarkResultInfo> RunBenchmarkTest();

        /// <summary>
        /// Returns the list of registered camera for the video cache
        /// </summary>
       List<Guid> GetRegistredCameraList();

        /// <summary>
        /// Register a camera to be cached
        /// </summary>
        /// <param name="cameraGuid">Camera guid to register</param>
        void RegisterCamera(Guid cameraGuid);

        /// <summary>
        /// Unregister a camera to be cached
        /// </summary>
        /// <param name="cameraGuid">Camera guid to unregister</param>
        void UnregisterCamera(Guid cameraGuid);

        /// <summary>
        /// Builds a new video sequence to grant permission
        /// </summary>
        /// <param name="content">content to export.</param>
        /// <param name="thumbnail">Thumbnail to export.</param>
        ///<returns>Export sequence built</returns>
        IVideoContentSequence BuildGrantingSequenceItem(IContent content, BitmapSource thumbnail);

        /// <summary>
        /// Create a new video motion
        /// </summary>
        /// <returns> The video motion instance</returns>
        IVideoMotion CreateVideoMotionInstance();

        /// <summary>
        /// Updates the hardware acceleration support
        /// </summary>
        void UpdateHardwareAccelerationSupport();

        /// <summary>
        /// Builds a new video viewer
        /// </summary>
        /// <returns>An new <see cref="IVideoViewer"/> instance</returns>
        IVideoViewer BuildVideoViewer();

        /// <summary>
        /// Builds an Video Info Control
        /// </summary>
        /// <returns>An new <see cref="IVideoInfosCtl"/> instance</returns>
        IVideoInfosCtl BuildVideoInfosControl();

        /// <summary>
        /// Get the camera preview control
        /// </summary>
        /// <returns>An instance of a preview control to a camera</returns>
        IEntityPreviewControl GetPreviewControl();

        /// <summary>
        /// Blocks a camera
        /// </summary>
        /// <param name="cameras">Camera list</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="duration">Duration time.</param>
        void BlockVideo(List<Guid> cameras, DateTime startTime, DateTime endTime, TimeSpan duration);

        /// <summary>
        /// Blocks a camera
        /// </summary>
        /// <param name="cameras">Camera list</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="duration">Duration time.</param>
        /// <param name="blockingLevel"> blocking level</param>
        void BlockVideo(List<Guid> cameras, DateTime startTime, DateTime endTime, TimeSpan duration, int blockingLevel);

        /// <summary>
        /// Unblocks a camera
        /// </summary>
        /// <param name="cameras">Camera list</param>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        void UnblockVideo(List<Guid> cameras, DateTime startTime, DateTime endTime);

        /// <summary>
        /// Gets the security level of the user.
        /// </summary>
        /// <remarks>Gets the security level of user from cache manually, unlike from private function in server module of the plugin</remarks>
        /// <returns>User security level</returns>
        byte GetUserBlockingSecurityLevel(Guid camera);
        /// <summary>
        /// clears the dispatch cache content of video viewer
        /// </summary>
        void ClearVideoCache();
        #endregion Method
    }
}
