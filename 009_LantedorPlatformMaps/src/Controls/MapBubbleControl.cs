/*
 * The bubble drawn beside a view on the map, holding a tile or a notification. The user can drag it away from its
 * view: it then stays at the place it was moved to (a coordinate of the map, and the pixel offset from its view),
 * and a pinned bubble stays open when its view is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Geometry;

namespace Lantedor.Platform.Maps.Controls
{
    public class MapBubbleControl : ContentControl
    {
        private Point? m_dragStart;

        public MapBubbleControl()
        {
            Background = new SolidColorBrush(Color.FromArgb(0xE0, 0x20, 0x20, 0x20));
            Foreground = Brushes.White;
            Padding = new Thickness(4);
            Template = CreateTemplate();
        }

        /// <summary>
        /// True once the user dragged the bubble away from its view.
        /// </summary>
        public bool IsMoved { get; set; }

        /// <summary>
        /// The coordinate the bubble was moved to.
        /// </summary>
        public Coordinate MovedCoordinateLocation { get; set; }

        /// <summary>
        /// The offset, in pixels, of a moved bubble from its view.
        /// </summary>
        public Point MovedOffset { get; set; }

        /// <summary>
        /// The offset, in pixels, of the bubble from its view, as it is shown now.
        /// </summary>
        public Point MovedPixelLocation => MovedOffset;

        /// <summary>
        /// A pinned bubble stays open when its view is hidden or clustered.
        /// </summary>
        public bool IsPinned { get; set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            m_dragStart = e.GetPosition(Parent as IInputElement);
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (m_dragStart.HasValue && IsMouseCaptured)
            {
                Point position = e.GetPosition(Parent as IInputElement);
                Vector delta = position - m_dragStart.Value;
                m_dragStart = position;
                MovedOffset = new Point(MovedOffset.X + delta.X, MovedOffset.Y + delta.Y);
                IsMoved = true;
                Canvas.SetLeft(this, Canvas.GetLeft(this) + delta.X);
                Canvas.SetTop(this, Canvas.GetTop(this) + delta.Y);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            m_dragStart = null;
            ReleaseMouseCapture();
        }

        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));
            border.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(MapBubbleControl)) { VisualTree = border };
        }
    }
}
