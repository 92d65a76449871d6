/*
 * Timeline event for a bookmark: a zero-length point with notes, drawn as a small marker control,
 * with a popup showing the notes and camera-local time. The marker and popup controls are created
 * lazily on first request and then reused. Hovering over the marker calls ShowPopup and HidePopup
 * here, which raise Popup with the matching visibility. Bookmarks never merge with other events,
 * and Dispose releases only the marker control.
 */
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public class BookmarkEvent : ITimelineEventPopup
    {
        #region Members

        /// <summary>
        /// Created by GetVisual and reused on later calls; Dispose disposes it and clears it.
        /// </summary>
        private BookmarkEventCtl m_visual;
        /// <summary>
        /// Protected, so subclasses overriding GetPopupContent can read or replace the cached
        /// popup.
        /// </summary>
        protected BookmarkPopupCtl m_popup;
        private bool m_isHighlighted;

        #endregion

        #region Interface (ITimelineEvent)

        /// <summary>
        /// Gets a value indicating if the event's popup needs to close after the click
        /// </summary>
        public bool AsyncClose
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the Guid of the source of the event.
        /// </summary>
        public Guid Source { get; private set; }

        /// <summary>
        /// Gets the Guid of the camera associated with the event.
        /// </summary>
        public Guid Camera { get; private set; }

        /// <summary>
        /// Gets the duration of the event.
        /// </summary>
        public TimeSpan Duration
        {
            get { return TimeSpan.Zero; }
        }

        /// <summary>
        /// Gets the time of the event.
        /// </summary>
        public DateTime EventTime { get; private set; }

        /// <summary>
        /// Get/Set if the event is highlighted.
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                return m_isHighlighted;
            }
            set
            {
                // The flag is kept here even without a visual; a marker created later copies it in
                // BookmarkEventCtl.Initialize.
                m_isHighlighted = value;
                if (m_visual != null)
                {
                    m_visual.IsHighlighted = m_isHighlighted;
                }
            }
        }

        /// <summary>
        /// Gets the notes associated with the event.
        /// </summary>
        public string Notes { get; private set; }

        /// <summary>
        /// High priority events will be at the bottom of the timeline control to be always visible.
        /// </summary>
        public int Priority
        {
            // Sits between video cache spans (10) and transactions (60).
            get { return 50; }
        }

        /// <summary>
        /// Occurs when the popup becomes visible or invisible.
        /// </summary>
        public event EventHandler<PopupEventArgs> Popup;

        #endregion

        #region Constructor

        public BookmarkEvent(Guid source, Guid camera, DateTime eventTime, string notes)
        {
            Source = source;
            Camera = camera;
            EventTime = eventTime;
            Notes = notes;
        }

        #endregion

        #region Methods

        public virtual UIElement GetPopupContent(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            // Built once and cached; the workspace passed on later calls is ignored, so the
            // camera-local time is computed only at first display.
            if (m_popup == null)
            {
                m_popup = new BookmarkPopupCtl();
                m_popup.Initialize(workspace, this);
            }

            return m_popup;
        }

        public VisualInfo GetVisual(Rect constraint, double msPerPixel)
        {
            if (m_visual == null)
            {
                m_visual = new BookmarkEventCtl();
                m_visual.Initialize(this);
            }
            else if (m_visual.Event == null)
            {
                // A marker whose Event was cleared by its own Dispose is rebound to this event
                // instead of being rebuilt.
                m_visual.Initialize(this);
            }

            m_visual.Height = constraint.Height;
            // For any msPerPixel the Min and Max pair leaves the width at exactly 7: 45000 gives
            // 8, capped to 7, and 200000 gives -7.5, raised to 7. The final size is 7 by 10, and
            // the -3 top margin lifts the marker above the top edge.
            double width = (125000.0 - msPerPixel) / 10000;
            width = System.Math.Min(width, 7);
            width = System.Math.Max(7, width);
            m_visual.Width = width;
            m_visual.Height = 10;
            m_visual.Margin = new Thickness(0, -3, 0, 0);

            return new VisualInfo(m_visual, System.Windows.Media.AlignmentX.Center, System.Windows.Media.AlignmentY.Top);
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
            // Always false; Merge and Reset accordingly do nothing.
            return false;
        }

        public void Merge(ITimelineEvent eventToMerge)
        {

        }

        public void Reset()
        {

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

        ~BookmarkEvent()
        {
            Dispose(false);
        }

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            // Only the marker control is released and the cached popup is kept; the finalizer path
            // passes false and does nothing.
            if (disposing)
            {
                if (m_visual != null)
                {
                    m_visual.Dispose();
                    m_visual = null;
                }
            }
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

            // Camera and Notes are compared only when the other event is also a BookmarkEvent, so
            // any other event with the same source, start and a zero duration compares equal.
            bool equals = (Source == other.Source) && (Duration == other.Duration) && (EventTime == other.EventTime);
            if (other is BookmarkEvent)
            {
                equals = equals && (Camera == (other as BookmarkEvent).Camera) && (Notes == (other as BookmarkEvent).Notes);
            }

            return equals;
        }

        #endregion
    }
}
