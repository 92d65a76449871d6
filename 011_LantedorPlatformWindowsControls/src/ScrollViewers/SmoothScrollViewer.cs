using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;


namespace Lantedor.Platform.Windows.Controls.ScrollViewers
{
    /// <summary>
    /// Custom smooth scroll viewer
    /// </summary>
    public class SmoothScrollViewer : ScrollViewer
    {
        #region Dependency properties

        /// <summary>
        /// Registering a DependencyProperty for animation
        /// </summary>
        static DependencyProperty InternalVerticalOffsetProperty =
              DependencyProperty.Register("InternalVerticalOffset", typeof(double), typeof(SmoothScrollViewer),
              new PropertyMetadata(OnPropertyInternalVerticalOffsetChanged));

        /// <summary>
        /// Vertical offset of viewer
        /// </summary>
        double InternalVerticalOffset
        {
            get { return (double)GetValue(InternalVerticalOffsetProperty); }
            set { SetValue(InternalVerticalOffsetProperty, value); }
        }

        #endregion Dependency properties

        /// <summary>
        /// UI Animation
        /// </summary>
        Storyboard m_storyboard;

        /// <summary>
        /// Animate Internal Vertical Offset
        /// </summary>
        DoubleAnimation m_animation;

        /// <summary>
        /// Destination position
        /// </summary>
        double m_destinationPos;

        #region Events

        /// <summary>
        /// Fired when scroll animation has completed
        /// </summary>
        public event EventHandler AnimationCompleted;

        #endregion Events

        #region Constructors

        /// <summary>
        /// SmoothScrollViewer constructor
        /// </summary>
        public SmoothScrollViewer()
        {
            ControlTemplate template = (ControlTemplate)FindResource("PianoGlassScrollViewer");
            if (template != null)
            {
                Template = template;
            }

            // Animation properties
            m_animation = new DoubleAnimation();
            QuarticEase q = new QuarticEase(); q.EasingMode = EasingMode.EaseInOut;
            m_animation.EasingFunction = q;
            m_animation.Duration = new Duration(TimeSpan.FromMilliseconds(1000));

            // Once complete only internal VOffset remains.
            m_animation.FillBehavior = FillBehavior.Stop;

            // Target property
            Storyboard.SetTarget(m_animation, this);
            Storyboard.SetTargetProperty(m_animation, new PropertyPath(InternalVerticalOffsetProperty));

            // Add the animation to story board
            m_storyboard = new Storyboard();
            m_storyboard.Children.Add(m_animation);
            m_storyboard.Completed += OnAnimationCompleted;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Updates the internal vertical offset with the actual ScrollViewer vertical offset
        /// </summary>
        public void UpdateInternalVerticalOffset()
        {
            InternalVerticalOffset = this.VerticalOffset;
        }

        /// <summary>
        /// Listening for the Dependency Property is updated
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyInternalVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SmoothScrollViewer ssv = d as SmoothScrollViewer;
            if (ssv != null)
            {
                ssv.OnInternalVerticalOffsetChanged((double)e.NewValue);
            }
        }

        /// <summary>
        /// We scroll to the value of the offset during animation
        /// </summary>
        /// <param name="newValue"></param>
        private void OnInternalVerticalOffsetChanged(double newValue)
        {
            ScrollToVerticalOffset(newValue);
        }

        /// <summary>
        /// Start scrolling with animations
        /// </summary>
        /// <param name="offset">The targeted position</param>
        public void ScrollToPosition(double offset)
        {
            m_destinationPos = offset;

            m_storyboard.Stop();

            // Set the _storyborad's _animation from the current offset to next...
            m_animation.From = this.VerticalOffset;
            m_animation.To = m_destinationPos;
            m_storyboard.Begin();
        }

        /// <summary>
        /// Triggered by the final animation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAnimationCompleted(object sender, EventArgs e)
        {
            this.InternalVerticalOffset = m_destinationPos;
            if (AnimationCompleted != null)
            {
                AnimationCompleted(this, null);
            }
        }

        #endregion Methods
    }
}
