/*
 * Timeline marker for an incident: an image whose mouse enter and leave are forwarded to the bound
 * IncidentEvent's ShowPopup and HidePopup. Initialize must be called to bind the event, and until
 * then Event is null and hovering does nothing. The IsHighlighted dependency property is seeded
 * from the event at bind time. Its change callback reaches the instance through a static handler,
 * as WPF property callbacks require.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    /// <summary>
    /// Interaction logic for IncidentEventCtl.xaml
    /// </summary>
    public partial class IncidentEventCtl : UserControl
    {
        #region Properties

        #region IsHighlighted Property

        /// <summary>
        /// Dependency property for <see cref="IsHighlighted"/>
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty =
            DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(IncidentEventCtl), new PropertyMetadata(false, OnPropertyIsHighlightedChanged));

        #endregion

        #region Event Property

        /// <summary>
        /// Set only by Initialize; the mouse handlers test it for null, so an unbound control
        /// ignores hovering.
        /// </summary>
        public IncidentEvent Event { get; private set; }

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

        public IncidentEventCtl()
        {
            InitializeComponent();
        }

        #endregion


        public void Initialize(IncidentEvent playbackEvent)
        {
            Event = playbackEvent;
            // Copies the event's flag once; this control does not read the event's flag again
            // after this point.
            IsHighlighted = playbackEvent.IsHighlighted;
        }

        #region Private Methods

        private void OnIsHighlightedChanged()
        {
            
        }

        #endregion

        #endregion

        #region Delegate Handlers

        public static void OnPropertyIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by every instance, so the sender is cast back to
            // find the control whose value changed.
            IncidentEventCtl ctl = d as IncidentEventCtl;
            if (ctl != null)
            {
                ctl.OnIsHighlightedChanged();
            }
        }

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
            if (Event != null)
            {
                Event.HidePopup();
            }
        }

        #endregion

        #region IDisposable

        #region Destructor

        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization.
        /// </summary>
        ~IncidentEventCtl()
        {
            Dispose(false);
        }

        #endregion

        #region Protected Methods

        protected virtual void Dispose(bool disposing)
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
    }
}
