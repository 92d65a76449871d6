using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Lantedor;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Video;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Ptz;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
   /// <summary>
   /// Describe a video content. This is usually associated to a <see cref="ITile"/> element. 
   /// </summary>
   /// <seealso cref="IEntityContent" />
   public interface IVideoContent:IEntityContent, IPlaybackContent
   {
      /// <summary>
      /// Audio listen permission for this content.
      /// </summary>
      bool CanListen { get; set; }
      /// <summary>
      /// Audio talk permission for this content.
      /// </summary>
      bool CanTalk { get; set; }
      /// <summary>
      /// Specifies if the owner video viewer will render this content.
      /// </summary>
      IVideoViewer VideoViewer { set; }

      #region Properties : General Infos

      /// <summary>
      /// Gets the camera GUID.
      /// </summary>
      Guid Camera { get; }

      /// <summary>
      /// Gets a value indicating whether playback is available.
      /// </summary>
      Boolean IsPlaybackAvailable { get; }

      /// <summary>
      /// Gets a value indicating whether the camera is provided by a plugin.
      /// </summary>
      Boolean IsPluginCamera { get; }

      /// <summary>
      /// Gets a value indicating whether a bookmark can be added.
      /// </summary>
      Boolean CanAddBookmark { get; }

      /// <summary>
      /// Gets a value indicating whether the video can be exported.
      /// </summary>
      Boolean CanExportVideo { get; }

      /// <summary>
      /// Gets a value indicating whether audio can be used.
      /// </summary>
      Boolean CanUseAudio { get; }

      /// <summary>
      /// Gets a value indicating whether recording can be started manually.
      /// </summary>
      Boolean CanRecordManually { get; }

      /// <summary>
      /// Gets a value indicating whether snapshots can be saved and printed.
      /// </summary>
      Boolean CanSaveAndPrintSnapshots { get; }

      /// <summary>
      /// Gets the client network GUID.
      /// </summary>
      Guid ClientNetwork { get; }

      /// <summary>
      /// Indicate if there is any camera blocking scheduled during the playback range.
      /// </summary>
      List<CameraBlockingRange> BlockCameraRanges { get; }

      /// <summary>
      /// Exposes the bit rate.
      /// </summary>
      Double BitRate { get; set; }

      /// <summary>
      /// Gets the video buffering percentage.
      /// </summary>
      Int32 BufferingPercentage { get; set; }

      /// <summary>
      /// Exposes the encoding type of the video stream.
      /// </summary>
      VideoEncodingType EncodingType { get; set; }

      /// <summary>
      /// Exposes the frame rate.
      /// </summary>
      Int32 FrameRate { get; set; }

      /// <summary>
      /// Gets the network transport used to transmit the video stream.
      /// </summary>
      NetworkTransports NetworkTransport { get; set; }

      /// <summary>
      /// Gets the multicast Endpoint from which the video stream is transmitted.
      /// </summary>
      IPEndPoint MulticastIp { get; set; }

      /// <summary>
      /// Gets or sets the number of lost RTP packets.
      /// </summary>
      long RtpPacketLost { get; set; }

      /// <summary>
      /// Exposes the running state (playing or paused)
      /// </summary>
      bool IsRunning { get; set; }

      /// <summary>
      /// Gets IP from which the video stream is transmitted.
      /// </summary>
      EndPoint SourceIp { get; set; }

      /// <summary>
      /// Exposes the Recording state
      /// </summary>
      RecordingState Recording { get; set; }

      /// <summary>
      /// Exposes <see cref="Lantedor.Synergis.Common.Config.Enumerations.OverlayDisplayMode"/> of the current instance.
      /// </summary>
      OverlayDisplayMode OverlayDisplayMode { get; set; }

      /// <summary>
      /// Exposes <see cref="IsBlocked"/> of the current instance.
      /// </summary>
      Boolean IsBlocked { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance of session is DigitalPtz.
      /// </summary>
      /// <value><c>true</c> if this instance of session is DigitalPtz; otherwise, <c>false</c>.</value>
      Boolean IsDigitalPtz { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether the digital zoom of this instance of session is active.
      /// </summary>
      /// <value><c>true</c> if this instance of session is in zoom; otherwise, <c>false</c>.</value>
      Boolean IsDigitalZoomActive { get; set; }

      /// <summary>
      /// Gets or sets a value indicatingn if this session is following the playback.
      /// </summary>
      Boolean IsTailingActivated { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance of session is PTZ.
      /// </summary>
      /// <value><c>true</c> if this instance of session is PTZ; otherwise, <c>false</c>.</value>
      Boolean IsPtz { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance of session is PTZ locked.
      /// </summary>
      /// <value><c>true</c> if this instance of session is PTZ locked; otherwise, <c>false</c>.</value>
      Boolean IsPtzLocked { get; set; }

      /// <summary>
      /// Gets or sets the app id of the current PTZ lock owner.
      /// </summary>
      Guid PtzLockOwnerApp { get; set; }

      /// <summary>
      /// Gets or sets the user GUID of the current PTZ lock owner.
      /// </summary>
      Guid PtzLockOwner { get; set; }

      /// <summary>
      /// Gets a value indicating whether this instance of session is rewinding.
      /// </summary>
      /// <value><c>true</c> if this instance of session is rewinding; otherwise, <c>false</c>.</value>
      Boolean IsRewind
      {
         // This property is read-only. Rewinding is started by calling Rewind().
         get;
      }

      /// <summary>
      /// Gets a value indicating whether this instance is looping. When true, this means
      /// that this video content is set to play between a start time and an end time.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is looping; otherwise, <c>false</c>.
      /// </value>
      Boolean IsLooping { get; set; }

      /// <summary>
      /// Gets a value indicating whether this instance is paused.
      /// </summary>
      /// <value>
      /// 	<c>true</c> if this instance is paused; otherwise, <c>false</c>.
      /// </value>
      Boolean IsPaused { get; set; }

      /// <summary>
      /// Gets the playback rate.
      /// </summary>
      Double PlaybackSpeed { get; set; }

      /// <summary>
      /// Describe the state of the content.
      /// </summary>
      VideoState State { get; set; }

      /// <summary>
      /// Gets the video mode currently selected.
      /// </summary>
      VideoMode VideoMode { get; set; }

      /// <summary>
      /// Exposes Steam Usage
      /// </summary>
      StreamUsage StreamUsage { get; set; }

      /// <summary>
      /// Gets the video stream dimension.
      /// </summary>
      Size StreamDimension { get; set; }

      /// <summary>
      /// Gets the video rendering dimension.
      /// </summary>
      Size RenderingDimension { get; set; }

      /// <summary>
      /// Gets the transformed dimension.
      /// </summary>
      Size TransformedDimension { get; set; }

      /// <summary>
      /// Gets the actual obverved video time.
      /// </summary>
      DateTime VideoTime { get; set; }

      /// <summary>
      /// Gets the Zoom Window.
      /// </summary>
      Rect ViewWindow { get; set; }

      /// <summary>
      /// Gets or sets the digital PTZ coordinates.
      /// </summary>
      DigitalPtzCoordinates DigitalPtzCoordinates { get; set; }

      /// <summary>
      /// Gets or sets the viewing mode of the content.
      /// </summary>
      ViewingMode ViewingMode { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is fixed zoom.
      /// </summary>
      /// <value><c>true</c> if this instance is fixed; otherwise, <c>false</c>.</value>
      Boolean IsFixedZoom { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether this instance is fixed zoom manipulation allowed.
      /// </summary>
      /// <value>
      /// <c>true</c> if this instance is fixed zoom manipulation allowed; otherwise, <c>false</c>.
      /// </value>
      Boolean IsFixedZoomManipulationAllowed { get; set; }

      /// <summary>
      /// Returns True if there is a stored view window, false otherwise.
      /// </summary>
      Boolean HasStoredViewWindow { get; }

      #endregion Properties : General Infos

      /// <summary>
      /// Gets or sets the info from the range of the sequences playback.
      /// </summary>
      /// <value>The playback sequence list.</value>
      List<IDateTimeRange> PlaybackSequenceList
      {
         // The ranges of video found for playback.
         get;
         set;
      }

      /// <summary>
      /// Gets  or set a value indicating whether the video is synchronized (external).
      /// </summary>
      Boolean SynchronizeVideo { get; set; }

      /// <summary>
      /// Gets a value indicating whether this instance is in smooth reverse mode.
      /// </summary>
      Boolean IsSmoothReverseSupported { get; }

      /// <summary>
      /// Gets a value indicating whether this instance is in frame by frame mode.
      /// </summary>
      Boolean IsFrameByFrameSupported { get; }

      /// <summary>
      /// Gets a value indicating whether this content is part of a live sequence.
      /// </summary>
      Boolean IsPartOfALiveSequence { get; }

      /// <summary>
      /// The sequential playback that owns this content, if it belongs to one.
      /// </summary>
      ISequentialPlaybackContent SequentialPlaybackContent { get; set; }

      /// <summary>
      /// Gets a value indicating whether this content is part of a sequential playback.
      /// </summary>
      Boolean IsPartOfASequentialPlayback { get; }

      /// <summary>
      /// Gets attached the current incident guid if this video is the result of a multi-video incident export. with the "Release date and time mode" set to "Current date and time".
      /// </summary>
      Guid AttachedIncident { get; set; }

      /// <summary>
      /// Source where the playback will query the video footage.
      /// </summary>
      IArchiveSource PlaybackSource { get; set; }

      /// <summary>
      /// Determine if the video contain is ready to play from given source
      /// </summary>
      bool CanDisplayVideo { get; set; }

      /// <summary>
      /// A playback range that limits this content. SpecificRangeEndReached fires when playback
      /// reaches its end.
      /// </summary>
      Lantedor.IDateTimeRange SpecificPlaybackRange { get; set; }

      /// <summary>
      /// Turns thumbnail display on or off for this content.
      /// </summary>
      bool IsThumbnailActivated { get; set; }
      /// <summary>
      /// A URI for the playback source.
      /// </summary>
      string PlaybackSourceUri { get; set; }


      #region Events

      /// <summary>
      /// These change events are raised without extra data, so listeners read the current values
      /// back from the properties.
      /// </summary>
      event EventHandler IsBlockedChanged;
      event EventHandler ShowVideoInformationChanged;
      event EventHandler IsLoopingChanged;
      event EventHandler OverlayDisplayModeChanged;
      event EventHandler PlaybackSpeedChanged;
      event EventHandler PlaybackSourceChanged;
      event EventHandler PtzLockOwnerChanged;
      event EventHandler StateChanged;
      event EventHandler SelectionChanged;
      /// <summary>
      /// Raised with a PTZ command that was issued on this content.
      /// </summary>
      event PTZCommandEventHandler PTZCommand;
      event EventHandler ToggleDigitalZoomCommand;
      /// <summary>
      /// Carries the rectangle to zoom to.
      /// </summary>
      event EventHandler<EventArgs<Rect>> DigitalZoomToRegionCommand;
      /// <summary>
      /// Raised with a digital PTZ command, using the same handler type as PTZCommand.
      /// </summary>
      event PTZCommandEventHandler DigitalPtzCommand;
      event EventHandler VideoModeChanged;
      event EventHandler VideoTimeChanged;
      event EventHandler StreamDimensionChanged;
      event EventHandler StreamUsageChanged;
      event EventHandler<ViewWindowChangedEventArgs> ViewWindowChanged;
      event EventHandler TimelineRangeChanged;
      event EventHandler RunningStateChanged;
      /// <summary>
      /// Raised when a playback sequence list is received.
      /// </summary>
      event PlaybackSequenceListReceivedEventHandler PlaybackSequenceListReceived;
      /// <summary>
      /// Raised by NotifyPlaybackBufferReady.
      /// </summary>
      event EventHandler PlaybackBufferReady;
      event EventHandler SynchronizeVideoChanged;
      event EventHandler SeekNextEvent;
      event EventHandler SeekPreviousEvent;
      /// <summary>
      /// Triggered when zoom window's position is restored via bookmark.
      /// </summary>
      event EventHandler<ViewWindowRestoredEventArgs> ViewVindowRestored;
      /// <summary>
      /// Raised by NotifyBlockCameraUpdated.
      /// </summary>
      event EventHandler BlockCameraUpdated;
      /// <summary>
      /// Raised by NotifyLensDiscovered.
      /// </summary>
      event EventHandler LensDiscovered;
      /// <summary>
      /// Raised by NotifyDewarpedZoneChanged, carrying the geometry of the zone.
      /// </summary>
      event EventHandler<EventArgs<System.Windows.Media.PathGeometry>> DewarpedZoneChanged;
      /// <summary>
      /// Raised by NotifyDewarpableZoneChanged.
      /// </summary>
      event EventHandler<EventArgs<EllipseGeometry>> DewarpableZoneChanged;
      /// <summary>
      /// Raised by NotifyDewarpedPositionChanged.
      /// </summary>
      event EventHandler<DigitalPtzCoordinatesChangedEventArgs> DewarpedPositionChanged;

      /// <summary>
      /// Occurs when zoom is changd.
      /// </summary>
      event EventHandler<EventArgs> ZoomChanged;

      /// <summary>
      /// Occurs when PTZ is changed.
      /// </summary>
      event EventHandler PtzChanged;

      /// <summary>
      /// Raised when the IsTailingActivated state changes.
      /// </summary>
      event EventHandler TailingChanged;

      /// <summary>
      /// Raised when the digital zoom state changes.
      /// </summary>
      event EventHandler DigitalZoomChanged;

      /// <summary>
      /// Raised when the digital PTZ state changes.
      /// </summary>
      event EventHandler DigitalPtzChanged;

      /// <summary>
      /// Occurs when playback reach the end of a projected sequence.
      /// </summary>
      event EventHandler SpecificRangeEndReached;
      /// <summary>
      /// Raised when a bookmark is added to a video file.
      /// </summary>
      event EventHandler VideoFileBookmarkAddedEvent;
      #endregion Events

      #region Methods

      /// <summary>
      /// Add a bookmark at the current time of the video.
      /// </summary>
      void AddBookmark();

      /// <summary>
      /// Apply the playback at the specified datetime.
      /// </summary>
      void ApplyPlayback(DateTime dt);

      /// <summary>
      /// Evalute the currently user accessible digital zoom for this camera.
      /// </summary>
      /// <returns></returns>
      Visibility EvaluateDigitalZoomVisibility();

      /// <summary>
      /// Evalute the currently user accessible digital ptz for this camera.
      /// </summary>
      Visibility EvaluateDigitalPtzVisibility();

      /// <summary>
      /// Used when it is necessary to resynchronize all the streams with this video content
      /// </summary>
      void ForceSeek(DateTime dt);

      /// <summary>
      /// Used when it is necessary to resynchronize all the streams with this video content
      /// </summary>
      void ForceSeek(DateTime dt, TimeSpan offset);

      /// <summary>
      /// Goes forward at the realtime rate.
      /// </summary>
      void Forward();

      /// <summary>
      /// Evaluates if recorded video footage is available at <paramref name="time"/>.
      /// </summary>
      /// <param name="time">Time to verify.</param>
      /// <returns><see langword="true"/> if video footage is available at <paramref name="time"/>,
      /// <see langword="false"/> otherwise.</returns>
      bool HasVideo(DateTime time);

      /// <summary>
      /// Starts the recording.
      /// </summary>
      /// <returns></returns>
      bool StartRecording();

      /// <summary>
      /// Stops the recording.  
      /// </summary>
      void StopRecording();

      /// <summary>
      /// Stores the current view window.
      /// </summary>
      void StoreViewWindow();


      /// <summary>
      /// Restores the stored view window.
      /// </summary>
      void RestoreViewWindow();

      /// <summary>
      /// Takes a snapshot of the video being displayed by this video content.
      /// </summary>
      /// <param name="writeInfo">True to write corner and the time stamp informations on the snapshot, false otherwise.</param>
      /// <param name="writeAddtionalInfo">True to write the additional infos (time zone feature), false otherwise.</param>
      /// <returns>The snapshot of the video being displayed by the given element.</returns>
      BitmapSource GetSnapshot(bool writeInfo, bool writeAddtionalInfo);

      /// <summary>
      /// Takes a snapshot of the video being displayed by this video content.
      /// </summary>
      /// <param name="size">The resulting image dimension.</param>
      /// <returns>The snapshot of the video being displayed by the given element.</returns>
      BitmapSource GetSnapshot(Size? size);

      /// <summary>
      /// Starts playing the video.
      /// </summary>
      void Resume();

      /// <summary>
      /// Pauses the playback.
      /// </summary>
      void Pause();

      /// <summary>
      /// Goes backward.
      /// </summary>
      void Rewind();

      /// <summary>
      /// Goes to the next frame.
      /// </summary>
      void NextFrame();

      /// <summary>
      /// Goes to the previous frame.
      /// </summary>
      void PreviousFrame();

      /// <summary>
      /// Controls the PTZ motor.
      /// </summary>
      /// <param name="command">The PTZ command. See <see cref="VideoPTZCommand"/>.</param>
      /// <param name="arg1">The first argument.</param>
      /// <param name="arg2">The second argument.</param>
      void ControlPTZ(VideoPTZCommand command, Int32 arg1, Int32 arg2);

      /// <summary>
      /// Notifies all the listeners that the timeline range has changed.
      /// To be used when the recording range has been fetched.
      /// </summary>
      void NotifyTimelineRangeChanged();

      /// <summary>
      /// Used to register additionnal rendering surface that will be provided to the engine to perform additional
      /// rendering process if one is needed
      /// </summary>
      void RegisterAdditionnalRenderingSurface(Canvas renderingSurface);

      /// <summary>
      /// Gets a list of the video cache, based on the filter set.
      /// </summary>
      /// <param name="callback">The callback function to use when the list is available.</param>
      /// <param name="state">The state.</param>
      /// <returns>An object to monitor the (asynchronous) operation.</returns>
      IAsyncResult BeginGetVideoCache(AsyncCallback callback, Object state);

      /// <summary>
      /// Ends the process to get a cache list asynchronously.
      /// </summary>
      /// <param name="asyncResult">The asynchronous call results.</param>
      /// <returns></returns>
      List<IDateTimeRange> EndGetVideoCache(IAsyncResult asyncResult);

      /// <summary>
      /// Displays the diagnostic information of this video content.
      /// </summary>
      void ShowDiagnosticInformation();

      /// <summary>
      /// Go to the next event during playback.
      /// </summary>
      void NextEvent();

      /// <summary>
      /// Goes to the previous event during playback.
      /// </summary>
      void PreviousEvent();

      /// <summary>
      /// Plays this content between 2 times.
      /// </summary>
      /// <param name="dtSelectionStart">The starting time.</param>
      /// <param name="dtSelectionEnd">The ending time.</param>
      void SetLooping(DateTime dtSelectionStart, DateTime dtSelectionEnd);

      /// <summary>
      /// Notify all the listeners that the property <see cref="IsBlocked"/> has been updated.
      /// </summary>
      void NotifyBlockCameraUpdated();

      /// <summary>
      /// Notify listener that a lens has been found
      /// </summary>
      void NotifyLensDiscovered();

      /// <summary>
      /// Notify all the listeners that the dewarped zone geometry has been changed.
      /// </summary>
      /// <param name="dewarpedZone">The rectangular zone that has been dewarped (the zoom zone).</param>
      void NotifyDewarpedZoneChanged(PathGeometry dewarpedZone);

      /// <summary>
      /// Notify all the listeners that the dewarpable zone geometry has been changed.
      /// </summary>
      /// <param name="dewarpableZoneRatio">The dewarpable zone.</param>
      void NotifyDewarpableZoneChanged(EllipseGeometry dewarpableZoneRatio);

      /// <summary>
      /// Notify all the listeners that the dewarped position has changed.
      /// </summary>
      /// <param name="panTiltZoom">The dewarped position.</param>
      void NotifyDewarpedPositionChanged(DigitalPtzCoordinatesChangedEventArgs panTiltZoom);

      /// <summary>
      /// Notifies the video content as ready to start playback and engine will start for the next source in queue.
      /// </summary>
      void NotifyPlaybackBufferReady();

      /// <summary>
      /// Notify all the listeners that the specified range has ended being played.
      /// </summary>
      void NotifySpecificRangeEndReached();

      /// <summary>
      /// Raises ZoomChanged.
      /// </summary>
      void TriggerZoomChanged();

      /// <summary>
      /// Shows an exception for this content.
      /// </summary>
      void ShowException(Exception exception);

      /// <summary>
      /// Gets the associated lens
      /// </summary>
      ILens VideoLens { get; }

      /// <summary>
      ///  Create video conmtent snapshot
      /// </summary>
      IVideoSnapshotContent CreateSnapshotContent();
      #endregion Methods
   }
}
