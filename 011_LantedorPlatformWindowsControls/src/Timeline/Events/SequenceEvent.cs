/*
 * Describes one camera's recorded stretch from one source, as a start time and a duration that the
 * playback timeline draws as a white strip. Both constructors end in the same assignments, so the
 * begin/end form only turns its two times into a duration. The timeline may call Merge several
 * times to stretch this entry over later ones, and then Reset to restore the span it had before
 * the first merge. Equality uses source, start and current duration, plus the camera when both
 * sides are sequence events, so a merged entry no longer equals its unmerged copy.
 */
using System;
using System.ServiceModel;

using System.Windows;
using System.Windows.Media;

using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Windows.Controls;


namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
	/// <summary>
	/// Contains the information for a Sequence event for a camera. The sequence is shown
	/// as a strip covering its time range.
	/// </summary>
	public sealed class SequenceEvent : ITimelineEvent, IDisposable, IEquatable<ITimelineEvent>
	{
		/// <summary>
		/// Duration from before the first merge; TimeSpan.Zero means no merge is being tracked, so
		/// Merge and Reset both test against zero.
		/// </summary>
		private TimeSpan m_originalDuration = TimeSpan.Zero;


		#region Properties
		/// <summary>
		/// Get or set the source for the sequence.
		/// </summary>
		public Guid Source { get; private set; }

		/// <summary>
		/// Get or set the camera GUID.
		/// </summary>
		public Guid Camera { get; private set; }

		/// <summary>
		/// Get or set the duration of the sequence.
		/// </summary>
		public TimeSpan Duration { get; private set; }

		/// <summary>
		/// Get or set the time at which this event is fired.
		/// </summary>
		public DateTime EventTime { get; private set; }

		/// <summary>
		/// Specifies if the event should be highlighted in the curent track.
		/// </summary>
		public bool IsHighlighted
		{
			get
			{
				// Always false, and the setter drops the value, so a sequence is never drawn
				// highlighted.
				return false;
			}
			set
			{
				// Unhandled
			}
		}

		/// <summary>
		/// ITimelineEvents are handled based on their priority.
		/// Priority is based on the application: in playback mode, analytics events are drawn last in order to be at the top.
		/// In any case, these priority are relative to the events that have the same priority.
		/// </summary>
		public int Priority
		{
			get
			{
				// Fixed at zero, so every sequence has the same priority.
				return 0;
			}
		}
		#endregion Properties

		#region Events
		/// <summary>
		/// Fires whenever the visibility of the popup changed.
		/// </summary>
		/// <remarks>
		/// Since popup are drawn outside the current area, use that event to take actions.
		/// </remarks>
		public event EventHandler<PopupEventArgs> Popup;
		#endregion Events



		#region Constructor/Destructor
		/// <summary>
		/// Initializes a new instance of the SequenceEvent class.
		/// </summary>
		/// <param name="source">The source GUID.</param>
		/// <param name="camera">The camera GUID.</param>
		/// <param name="beginTime">The sequence start time.</param>
		/// <param name="endTime">The sequence end time.</param>
		public SequenceEvent(Guid source, Guid camera, DateTime beginTime, DateTime endTime) :
			this(source, camera, beginTime, endTime - beginTime)
		{
		}

		/// <summary>
		/// Initializes a new instance of the SequenceEvent class.
		/// </summary>
		/// <param name="source">The source GUID.</param>
		/// <param name="camera">The camera GUID.</param>
		/// <param name="beginTime">The sequence start time.</param>
		/// <param name="duration">The sequence duration.</param>
		public SequenceEvent(Guid source, Guid camera, DateTime beginTime, TimeSpan duration)
		{
			// The begin/end constructor arrives here with endTime - beginTime, so 10:00 to 10:05
			// gives a five-minute duration; no check stops an end before the begin from giving a
			// negative span.
			Source = source;
			Camera = camera;
			EventTime = beginTime;
			Duration = duration;
		}
		#endregion Constructor/Destructor

		#region ITimelineEvent

		/// <summary>
		/// Returns the visual content for the timeline event popup.
		/// </summary>
		/// <param name="workspace">The workspace of the app that uses the timeline.</param>
		/// <returns>A visual content to use as the header.</returns>
		public UIElement GetPopupContent(IWorkspace workspace)
		{
			// A sequence offers no popup content.
			return null;
		}

		/// <summary>
		/// Returns the visual representation for the timeline event based on the constraint on the timeline and its current zoom level.
		/// </summary>
		/// <param name="constraint">The constraint on the event body size.</param>
		/// <param name="msPerPixel">The zoom level of the timeline. Contains how many millisecond per pixel is in the current scale.</param>
		/// <returns>The visual representation for the event and its dimensions in the timeline space.</returns>
		public VisualInfo GetVisual(Rect constraint, double msPerPixel)
		{
			// The sequence visual is a colored strip filling the constraint.
			var visual = new DrawingVisual();
			// msPerPixel isn't read; the strip's size comes only from the constraint rectangle.
			DrawingContext dc = visual.RenderOpen();
            var fillColor = Colors.White;
			// Drawn with a fill and no outline pen, so the strip covers exactly the constraint.
			dc.DrawRectangle(new SolidColorBrush(fillColor), null, constraint);
			dc.Close();

            // Create a visual and wrap it in a visual info object, set the real size of the object
            return new VisualInfo(visual, constraint.Size, AlignmentX.Left, AlignmentY.Top);
        }

		/// <summary>
		/// Determines winether the eventToMerge can be merged into this instance.
		/// </summary>
		/// <param name="eventToMerge">The event to merge.</param>
		/// <returns>True if can be merged, false otherwise</returns>
		public bool CanMerge(ITimelineEvent eventToMerge)
		{
			// Any event is accepted, whatever its source, camera or time.
			return true;
		}

		/// <summary>
		/// Merges a timeline event in this instance.
		/// </summary>
		/// <param name="eventToMerge">The timeline event to merge.</param>
		public void Merge(ITimelineEvent eventToMerge)
		{
			// Only the first merge saves the duration, so after several merges Reset still returns
			// to the pre-merge span.
			if (m_originalDuration == TimeSpan.Zero)
			{
				m_originalDuration = Duration;
			}

			// Merge is done by changing the original event's duration to cover the full merged event.
			Duration = eventToMerge.EventTime + eventToMerge.Duration - EventTime;

		}

		/// <summary>
		/// Resets the merging process.
		/// </summary>
		public void Reset()
		{
			// Calling Reset with no merge recorded changes nothing. Clearing the saved value lets
			// a later merge record the duration afresh.
			if (m_originalDuration != TimeSpan.Zero)
			{
				Duration = m_originalDuration;
				m_originalDuration = TimeSpan.Zero;
			}
		}
		#endregion ITimelineEvent

		#region Internal methods
		/// <summary>
		/// Calls the subscribers in order to notify the Popup visbility state.
		/// </summary>
		private void OnPopup(bool isVisible)
		{
			// The check skips raising the event when nobody has subscribed.
			if (Popup != null)
			{
				Popup(this, new PopupEventArgs(isVisible));
			}
		}
		#endregion Internal methods

		#region IDisposable

		/// <summary>
		/// Dispose
		/// </summary>
		/// <param name="disposing">Disposing or not</param>
		private void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Implements IDisposable
		/// </summary>
		public void Dispose()
		{
			// Dispose(true) has no work to do; suppressing finalization keeps the finalizer from
			// running for a disposed instance.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~SequenceEvent()
		{
			// Runs only if Dispose was never called.
			Dispose(false);
		}

		#endregion IDisposable

		/// <summary>
		/// IEquatable
		/// </summary>
		public bool Equals(ITimelineEvent other)
		{
			if (other == null)
			{
				return false;
			}

			// Duration is the current one, so merges change the result of this comparison.
			bool bResult = Source == other.Source && Duration == other.Duration && EventTime == other.EventTime;

			// Add comparison for camera if ITimelineEvent impl. is SequenceEvent
			if (other is SequenceEvent)
			{
				// Camera counts only when the other event is also a SequenceEvent; any other
				// ITimelineEvent matches on source, start and duration alone.
				bResult &= Camera == (other as SequenceEvent).Camera;
			}

			return bResult;
		}
	}
}
