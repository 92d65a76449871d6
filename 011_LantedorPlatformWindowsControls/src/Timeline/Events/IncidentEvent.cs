/*
 * Timeline event for an incident: a zero-length point at the incident's time, drawn as a small marker control, with a
 * popup showing its title (else its notes) and time, from which the incident is edited. The marker and popup controls
 * are created lazily on first request and then reused; Update refreshes the event from the edited incident.
 * Incidents never merge with other events, and Dispose releases only the marker control.
 */
using Lantedor.Synergis.Common.Interfaces.Incident;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System;
using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public class IncidentEvent : ITimelineEventPopup
    {
        #region Members

        private IncidentEventCtl m_visual;
        private IncidentPopupCtl m_popup;
        private bool m_isHighlighted;

        #endregion

        #region Interface (ITimelineEvent)

        public Guid Source { get; private set; }

        public TimeSpan Duration
        {
            get { return TimeSpan.Zero; }
        }

        public DateTime EventTime { get; private set; }

        public bool IsHighlighted
        {
            get
            {
                return m_isHighlighted;
            }
            set
            {
                m_isHighlighted = value;
                if (m_visual != null)
                {
                    m_visual.IsHighlighted = m_isHighlighted;
                }
            }
        }

        public int Priority
        {
            // Drawn as bookmarks are, between video cache spans (10) and transactions (60).
            get { return 50; }
        }

        public event EventHandler<PopupEventArgs> Popup;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the id of the incident.
        /// </summary>
        public Guid Id { get; private set; }

        public string Title { get; private set; }

        public string Notes { get; private set; }

        #endregion

        #region Constructor

        public IncidentEvent(Guid source, IIncident incident)
        {
            Source = source;
            Id = incident.Guid;
            Update(incident);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the title, notes and time of the incident, once it was edited.
        /// </summary>
        public void Update(IIncident incident)
        {
            Title = incident.Title;
            Notes = incident.Notes ?? string.Empty;
            EventTime = incident.Timestamp;
        }

        public UIElement GetPopupContent(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            if (m_popup == null)
            {
                m_popup = new IncidentPopupCtl();
                m_popup.Initialize(workspace, this);
            }

            return m_popup;
        }

        public VisualInfo GetVisual(Rect constraint, double msPerPixel)
        {
            if (m_visual == null || m_visual.Event == null)
            {
                m_visual = m_visual ?? new IncidentEventCtl();
                m_visual.Initialize(this);
            }

            m_visual.Width = 10;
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

        public void Dispose()
        {
            if (m_visual != null)
            {
                m_visual.Dispose();
                m_visual = null;
            }
        }

        #endregion

        #region IEquatable<T>

        public bool Equals(ITimelineEvent other)
        {
            var incident = other as IncidentEvent;
            return incident != null && incident.Id == Id;
        }

        #endregion
    }
}
