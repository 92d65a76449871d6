/*
 * Timeline span marking a stretch of cached video for a camera, drawn as a solid orange rectangle
 * that fills whatever area the timeline gives it. It has no popup and cannot be highlighted. It
 * merges with any event by stretching its Duration to the other event's end, and keeps the
 * pre-merge Duration so Reset can restore it.
 */
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System;
using System.Windows;
using System.Windows.Media;
using UIElement = System.Windows.UIElement;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public sealed class VideoCacheEvent : ITimelineEvent
    {
        #region Interface (ITimelineEvent)

        public Guid Source { get; private set; }
        public Guid Camera { get; private set; }
        public TimeSpan Duration { get; private set; }
        public DateTime EventTime { get; private set; }

        public bool IsHighlighted
        {
            get { return false; }
            set { }
        }

        public int Priority
        {
            // Lowest of the priorities shown here; bookmarks use 50 and transactions 60.
            get { return 10; }
        }

        public event EventHandler<PopupEventArgs> Popup;

        #endregion

        #region Constructor

        /// <summary>
        /// Duration is end minus begin, so 10:00 to 10:05 gives five minutes; an end before the
        /// begin gives a negative span.
        /// </summary>
        public VideoCacheEvent(Guid source, Guid camera, DateTime beginTime, DateTime endTime)
            : this(source, camera, beginTime, endTime - beginTime)
        {


        }

        /// <summary>
        /// TimeSpan.Zero here marks that no merge has been recorded since construction or the last
        /// Reset.
        /// </summary>
        private TimeSpan m_originalDuration = TimeSpan.Zero;

        public VideoCacheEvent(Guid source, Guid camera, DateTime beginTime, TimeSpan duration)
        {
            Source = source;
            Camera = camera;
            EventTime = beginTime;
            Duration = duration;
        }

        #endregion

        #region Methods

        public UIElement GetPopupContent(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            return null;
        }

        public VisualInfo GetVisual(Rect constraint, double msPerPixel)
        {
            // A new visual and brush are built on every call, sized to the full constraint.
            DrawingVisual visual = new DrawingVisual();
            DrawingContext context = visual.RenderOpen();
            Color color = Colors.Orange;
            context.DrawRectangle(new SolidColorBrush(color), null, constraint);
            context.Close();

            return new VisualInfo(visual, constraint.Size, System.Windows.Media.AlignmentX.Left, System.Windows.Media.AlignmentY.Top);
        }

        public bool CanMerge(ITimelineEvent eventToMerge)
        {
            // Accepts any event type, not only other cache spans.
            return true;
        }

        public void Merge(ITimelineEvent eventToMerge)
        {
            if (m_originalDuration == TimeSpan.Zero)
            {
                m_originalDuration = Duration;
            }

            // The span now runs from this event's start to the other event's end, even if this
            // span used to end later. For example, this span at 10:00 and another at 10:03 lasting
            // 4 minutes gives 7 minutes.
            Duration = eventToMerge.EventTime + eventToMerge.Duration - EventTime;
        }

        public void Reset()
        {
            // Restores the first pre-merge duration once and clears the marker, so a second Reset
            // leaves Duration alone.
            if (m_originalDuration != TimeSpan.Zero)
            {
                Duration = m_originalDuration;
                m_originalDuration = TimeSpan.Zero;
            }
        }

        #endregion

        #region Private Methods

        private void OnPopup(bool isVisible)
        {
            if (Popup != null)
            {
                Popup(this, new PopupEventArgs(isVisible));
            }
        }

        #endregion

        #region IDisposable

        #region Destructor

        ~VideoCacheEvent()
        {
            Dispose(false);
        }

        #endregion

        #region Private Methods

        private void Dispose(bool disposing)
        {

        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #endregion

        #region IEquatable<T>

        public bool Equals(ITimelineEvent other)
        {
            if (other == null)
            {
                return false;
            }

            // Camera is compared only when the other event is also a VideoCacheEvent.
            bool equals = (Source == other.Source) && (Duration == other.Duration) && (EventTime == other.EventTime);
            if (other is VideoCacheEvent)
            {
                equals = equals && (Camera == (other as VideoCacheEvent).Camera);
            }

            return equals;
        }

        #endregion
    }
}
