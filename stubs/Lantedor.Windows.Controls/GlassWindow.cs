// Stand-in for the WPF toolkit (the framework assembly is not here): a window whose frame extends into its client area by GlassMargin.
using System.Windows;
using System.Windows.Input;
namespace Lantedor.Windows.Controls
{
    public class GlassWindow : Window
    {
        public static readonly DependencyProperty GlassMarginProperty = DependencyProperty.Register("GlassMargin", typeof(Thickness), typeof(GlassWindow), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// Gets or sets how far the frame extends into the client area.
        /// </summary>
        public Thickness GlassMargin
        {
            get { return (Thickness)GetValue(GlassMarginProperty); }
            set { SetValue(GlassMarginProperty, value); }
        }

        /// <summary>
        /// Gets whether the frame is drawn as glass; the composition that draws it is not available here.
        /// </summary>
        public bool IsGlassEnabled => System.Windows.Interop.HwndSource.FromVisual(this) is System.Windows.Interop.HwndSource source
            && source.CompositionTarget != null && System.Windows.SystemParameters.IsGlassEnabled;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!e.Handled && e.ButtonState == MouseButtonState.Pressed && ReferenceEquals(e.OriginalSource, this))
            {
                PerformDragMove();
            }
        }

        /// <summary>
        /// Moves the window with the mouse, from a press on the glass that no content covers.
        /// </summary>
        protected virtual void PerformDragMove()
        {
            DragMove();
        }
    }
}
