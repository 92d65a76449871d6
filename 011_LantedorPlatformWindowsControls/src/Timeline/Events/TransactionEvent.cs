/*
 * Timeline span for a transaction, drawn as a translucent dark-blue rectangle overlaid with a
 * white sheen, optionally carrying a Description. Both brushes are built and frozen once in the
 * static constructor and reused by GetVisual. Like the video cache span, it merges with any event
 * by stretching Duration to the other event's end, keeping the earlier Duration for Reset.
 * ShowPopup and HidePopup raise Popup, but GetPopupContent returns null.
 */
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System;
using System.Windows;
using System.Windows.Media;
using UIElement = System.Windows.UIElement;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public sealed class TransactionEvent : ITimelineEvent
    {
        private static readonly SolidColorBrush s_solidBrush;
        private static readonly LinearGradientBrush s_gradientBrush;

        #region Interface (ITimelineEvent)

        public Guid Source { get; private set; }
        public TimeSpan Duration { get; private set; }
        public DateTime EventTime { get; private set; }

        public bool IsHighlighted
        {
            get { return false; }
            set { }
        }

        public int Priority
        {
            // Highest of the priorities shown here, above bookmarks (50) and video cache spans
            // (10).
            get { return 60; }
        }

        #endregion
        #region Properties

        public string Description { get; private set; }

        #endregion

        public event EventHandler<PopupEventArgs> Popup;

        #region Constructor
        static TransactionEvent()
        {
            // Dark blue at alpha 153 of 255, so the timeline behind it shows through.
            s_solidBrush = new SolidColorBrush(Color.FromArgb(153, 0, 0, 139));

            GradientStopCollection gsc = new GradientStopCollection();

            gsc.Add(new GradientStop(Color.FromArgb(153, 255, 255, 255), 0.0));
            gsc.Add(new GradientStop(Color.FromArgb(153, 255, 255, 255), 1.0));
            // The stops are added out of order, but the brush places them by offset: white at
            // alpha 153 at both edges, fading linearly to fully transparent at 0.4, staying clear
            // to 0.8, then returning, which leaves bands of sheen at the top and bottom.
            gsc.Add(new GradientStop(Color.FromArgb(0, 255, 255, 255), 0.4));
            gsc.Add(new GradientStop(Color.FromArgb(0, 255, 255, 255), 0.8));

            // Start and end points in relative coordinates run the gradient from top center to
            // bottom center, so the bands are horizontal.
            s_gradientBrush = new LinearGradientBrush(gsc, new Point(0.5, 0), new Point(0.5, 1));

            // Freezing makes the brushes read-only and usable across threads.
            s_solidBrush.Freeze();
            s_gradientBrush.Freeze();
        }

        private TimeSpan m_originalDuration = TimeSpan.Zero;
        private bool m_hasOriginalDuration;

        public TransactionEvent(Guid source, DateTime beginTime, TimeSpan duration)
        {
            Source = source;
            Duration = duration;
            EventTime = beginTime;
        }

        /// <summary>
        /// A transaction built with only a description is a zero-length point.
        /// </summary>
        public TransactionEvent(Guid source, DateTime beginTime, string description)
        {
            Source = source;
            Duration = TimeSpan.Zero;
            EventTime = beginTime;
            Description = description;
        }

        public TransactionEvent(Guid source, DateTime beginTime, TimeSpan duration, string description)
        {
            Source = source;
            Duration = duration;
            EventTime = beginTime;
            Description = description;
        }

        #endregion

        #region Methods

        public UIElement GetPopupContent(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            return null;
        }

        public VisualInfo GetVisual(Rect constraint, double msPerPixel)
        {
            DrawingVisual visual = new DrawingVisual();
            DrawingContext context = visual.RenderOpen();
            context.DrawRectangle(s_solidBrush, null, constraint);
            // The rounded rectangle with corner radius 3 is drawn over the solid fill, so the
            // sheen lies on top of the blue.
            context.DrawRoundedRectangle(s_gradientBrush, null, constraint, 3, 3);
            context.Close();

            // Right alignment, unlike the left-aligned video cache span.
            return new VisualInfo(visual , constraint.Size, System.Windows.Media.AlignmentX.Right, System.Windows.Media.AlignmentY.Top);
        }

        public void HidePopup()
        {
            OnPopup(false);
        }

        public void ShowPopup()
        {
            OnPopup(true);
        }

        public bool CanMerge(ITimelineEvent eventToMerge)
        {
            return true;
        }

        public void Merge(ITimelineEvent eventToMerge)
        {
            if (!m_hasOriginalDuration)
            {
                m_originalDuration = Duration;
                m_hasOriginalDuration = true;
            }

            // The same stretch as the video cache span, from this start to the other event's end:
            // a start of 12:00:00 and another event at 12:00:02 lasting 3 seconds give 5 seconds.
            Duration = eventToMerge.EventTime + eventToMerge.Duration - EventTime;
        }

        public void Reset()
        {
            if (m_hasOriginalDuration)
            {
                Duration = m_originalDuration;
                m_originalDuration = TimeSpan.Zero;
                m_hasOriginalDuration = false;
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

        ~TransactionEvent()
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

            // Description is not compared, so two transactions that differ only in their text are
            // equal.
            bool equals = (Source == other.Source) && (Duration == other.Duration) && (EventTime == other.EventTime);

            return equals;
        }

        #endregion
    }
}
