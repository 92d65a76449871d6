/*
 * Marker control for a bookmark: an image that forwards mouse enter and leave to the bound
 * BookmarkEvent's ShowPopup and HidePopup. BookmarkEvent.GetVisual creates it and calls
 * Initialize, which stores the event and copies its highlight flag into the IsHighlighted
 * dependency property. Dispose clears the event reference, after which hovering does nothing until
 * Initialize binds an event again.
 */
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    /// <summary>
    /// Interaction logic for BookmarkEventCtl.xaml
    /// </summary>
    public partial class BookmarkEventCtl : UserControl, IDisposable
    {
        #region Properties

        #region IsHighlighted Property

        /// <summary>
        /// Dependency property for <see cref="IsHighlighted"/>
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(BookmarkEventCtl), new PropertyMetadata(false, OnPropertyIsHighlightedChanged));

        #endregion

        #region Event Property

        /// <summary>
        /// Null before Initialize and after Dispose; the mouse handlers and BookmarkEvent.GetVisual
        /// both test for that.
        /// </summary>
        public BookmarkEvent Event { get; private set; }

        public bool IsHighlighted
        {
            get
            {
                return (bool)GetValue(IsHighlightedProperty);
            }
            set
            {
                SetValue(IsHighlightedProperty, value);
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Constructor 

        public BookmarkEventCtl()
        {
            InitializeComponent();
        }

        #endregion


        public void Initialize(BookmarkEvent playbackEvent)
        {
            Event = playbackEvent;
            // Setting the dependency property runs OnPropertyIsHighlightedChanged only when the
            // value differs from the current one.
            IsHighlighted = playbackEvent.IsHighlighted;
        }


        #region Protected Methods

        protected void OnIsHighlightedChanged()
        {
        }

        private void SubscribeEvent(ITimelineEvent timelineEvent)
        {

        }

        private void UnsubscribeEvent(ITimelineEvent timelineEvent)
        {

        }

        #endregion

        #region Private Methods

        private static void OnPropertyEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BookmarkEventCtl ctl = d as BookmarkEventCtl;
            if (ctl != null)
            {
                ctl.UnsubscribeEvent(e.OldValue as ITimelineEvent);
                ctl.SubscribeEvent(e.NewValue as ITimelineEvent);
            }
        }

        private static void OnPropertyIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this static callback for every instance, so the sender is cast to reach
            // the control whose value changed.
            BookmarkEventCtl ctl = d as BookmarkEventCtl;
            if (ctl != null)
            {
                ctl.OnIsHighlightedChanged();
            }
        }

        #endregion

        #endregion

        #region Event Handlers

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            if (Event != null)
            {
                Event.ShowPopup();
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the image raises the event's Popup with false, so the popup request lasts
            // only while the pointer is over the marker.
            if (Event != null)
            {
                Event.HidePopup();
            }
        }

        #endregion

        #region IDisposable

        #region Destructor

        ~BookmarkEventCtl()
        {
            Dispose(false);
        }

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
        {
            // Only an explicit Dispose passes true; the finalizer path changes nothing.
            if (disposing)
            {
                // Clearing Event turns both mouse handlers into no-ops and lets
                // BookmarkEvent.GetVisual rebind this control.
                UnsubscribeEvent(Event);
                Event = null;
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
    }
}
