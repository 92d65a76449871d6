/*
 * Hosts one ContentPresenter as the adorner's only visual child and arranges it over the adorned
 * element, so overlay content is drawn in an adorner layer on top of that element. When the
 * adorner and the adorned element both sit in windows, the content is placed at the element's
 * offset within its window. If a RatioViewboxContainer is an ancestor, that offset is first mapped
 * into the Viewbox's child, so the content is not scaled twice. Mouse and drag input that no
 * handler here has marked handled is raised again on the adorned element. The adorned element's
 * IsVisible and SizeChanged events keep the adorner's Visibility in step with it.
 */
#region Using directives

using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Lantedor.Windows.Controls;

#endregion

namespace Lantedor.Platform.Windows.Controls.Overlay
{
    /// <summary>
    /// It's a ContentPresenter, That can be put inside an AdornerLayer.
    /// This allows rendering content, shared with the adorned element in an AdornerLayer.
    /// 
    /// It also adjusts itself with type of the RatioViewboxContainer that is hosting the adorner.
    /// If the host is FullScale then the content will be displayed with its expected size.
    /// Otherwhise it will be rendered scaled (no resizing), by the dpi conversion.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class OverlayAdornerContentPresenter : Adorner
    {
        #region Fields
        /// <summary>
        /// Content is bound two-way to the inner presenter's Content in SetBindings, so a value set
        /// on either side shows on the other.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(OverlayAdornerContentPresenter));

        /// <summary>
        /// The single visual child. ArrangeOverride and MeasureOverride size it, and the
        /// visual-tree overrides expose it.
        /// </summary>
        private readonly ContentPresenter m_contentPresenter;
        /// <summary>
        /// The same object as AdornedElement, typed as FrameworkElement. It is the target of every
        /// forwarded event and the source of the IsEnabled binding.
        /// </summary>
        private readonly FrameworkElement m_element;
        private readonly VisualCollection m_visuals;

        // The Window, that wraps the layout (OverlayLayer)
        private Window m_overlayWindow;
        // The first element in the VisualTree, between the content and the overlay window, that are scaled by the dpi
        private UIElement m_firstNotScaledHost;
        #endregion

        #region Properties
        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Specifies whether to forward events the source maintains.
        /// </summary>
        public bool ForwardEvents { get; set; }

        /// <summary>
        /// Specifies whether to stretch the content during measure
        /// </summary>
        public bool Stretch { get; set; }

        /// <summary>
        /// This is always 1, because only the content presenter is ever added to m_visuals.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return m_visuals.Count; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The field assignments must come before SetBindings, because both bindings use
        /// m_contentPresenter or m_element as their source.
        /// </summary>
        public OverlayAdornerContentPresenter(FrameworkElement adornedElement) : base(adornedElement)
        {
            m_element = adornedElement;

            m_visuals = new VisualCollection(this);
            m_contentPresenter = new ContentPresenter();
            // The only visual child of the Adorner is the adorned content presenter.
            m_visuals.Add(m_contentPresenter);

            // AllowDrop is copied once here, so drag events reach the adorner whenever they would
            // reach the element; later changes on the element are not picked up.
            AllowDrop = adornedElement.AllowDrop;
            ForwardEvents = true;

            SetBindings();

            // These events will cause the overlayWindow to update its own visibility,
            // because the visibility of the adorner depends on its parent (aka the adornedElement visibility).
            adornedElement.IsVisibleChanged += OnAdornedElementIsVisibleChanged;
            adornedElement.SizeChanged += OnAdornedElementSizeChanged;
        }

        /// <summary>
        /// Content is set after the bindings exist, so the visual flows straight into the inner
        /// presenter.
        /// </summary>
        public OverlayAdornerContentPresenter(FrameworkElement adornedElement, Visual content)
            : this(adornedElement)
        {
            Content = content;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each input override runs the base handler first and then forwards. If a class handler on
        /// this adorner marks the event handled, the adorned element never sees it. The left and right
        /// button events are not forwarded: the forwarded MouseDown and MouseUp already raise them on
        /// the adorned element.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            ForwardEvent(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            ForwardEvent(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            ForwardEvent(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            ForwardEvent(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            ForwardEvent(e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            ForwardEvent(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            ForwardEvent(e);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            ForwardEvent(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            ForwardEvent(e);
        }

        /// <summary>
        /// The forwarded preview args keep the preview RoutedEvent, so the adorned element receives
        /// the tunnelling event raised directly on it.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            ForwardEvent(e);
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            ForwardEvent(e);
        }

        /// <summary>
        /// Runs whenever the adorner is attached to or detached from its adorner layer. The
        /// not-scaled host is taken from the Viewbox's Child under the nearest
        /// RatioViewboxContainer and is cleared when no such ancestor exists. m_overlayWindow becomes
        /// null when the adorner is not inside a window.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            var adornedElement = AdornedElement;
            if (adornedElement != null)
            {
                var ratioViewbox = DependencyObjectHelper.FindAncestor<RatioViewboxContainer>(this);
                if (ratioViewbox != null)
                {
                    var viewbox = DependencyObjectHelper.FindFirstVisualChildOfType<Viewbox>(ratioViewbox);
                    m_firstNotScaledHost = viewbox.Child;
                }
                else
                {
                    m_firstNotScaledHost = null;
                }
            }
            m_overlayWindow = Window.GetWindow(this);
            m_element.IsVisibleChanged -= OnAdornedElementIsVisibleChanged;
            m_element.SizeChanged -= OnAdornedElementSizeChanged;
            if (VisualParent != null)
            {
                m_element.IsVisibleChanged += OnAdornedElementIsVisibleChanged;
                m_element.SizeChanged += OnAdornedElementSizeChanged;
                UpdateVisibility();
            }
        }

        private void OnAdornedElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVisibility();
        }

        private void OnAdornedElementSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateVisibility();
        }

        /// <summary>
        /// By default the content covers the adorned element at the origin. For example, an element
        /// at (40, 30) inside its window, with no not-scaled host, is arranged at (40, 30) with its
        /// ActualWidth and ActualHeight.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var adornedElement = (FrameworkElement)AdornedElement;
            var arrangedRect = new Rect(default(Point), adornedElement.RenderSize);

            var window = Window.GetWindow(adornedElement);
            bool isDescendantOfModalWindow = (m_overlayWindow != null && window != null && window.IsAncestorOf(adornedElement));

            if (isDescendantOfModalWindow)
            {
                var hostToParentTransform = adornedElement.TransformToAncestor(window);
                Point topLeftToParentWindowPoint = hostToParentTransform.Transform(new Point(0, 0));

                // The window-relative point is read as a point in the overlay window and
                // transformed into the not-scaled host's coordinates, which removes the Viewbox
                // scaling from the offset.
                if (m_firstNotScaledHost != null && m_firstNotScaledHost.IsDescendantOf(m_overlayWindow))
                {
                    // point in contentWindow -> transform from contentWindow -> first not scaled host
                    var contentToHostTransform = m_overlayWindow.TransformToDescendant(m_firstNotScaledHost);
                    topLeftToParentWindowPoint = contentToHostTransform.Transform(topLeftToParentWindowPoint);
                }
                arrangedRect = new Rect(topLeftToParentWindowPoint.X, topLeftToParentWindowPoint.Y, adornedElement.ActualWidth, adornedElement.ActualHeight);
            }
            // Only IndexOutOfRangeException is swallowed, so in that case the content keeps its
            // previous arrangement.
            try
            {
                // When the element is in a loaded state but the Adorner is not connected to the Adorner Layer
                // this call make crash, 'IndexOutOfRangeException'!
                // This case might happen in a RatioViewboxContainer after the visual reparanting occur in the RatioViewboxContainer
                m_contentPresenter.Arrange(arrangedRect);
            }
            catch (IndexOutOfRangeException)
            { }
            // The adorner always reports finalSize, whatever rectangle the content was given.
            return finalSize;
        }

        /// <summary>
        /// An out-of-range index yields null instead of throwing.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            Visual visual = null;
            if (index >= 0 && index < m_visuals.Count)
            {
                visual = m_visuals[index];
            }
            return visual;
        }

        /// <summary>
        /// With Stretch the children are measured against the full constraint; otherwise they are
        /// measured against the adorned element's RenderSize. For example, with Stretch set and a
        /// constraint of (∞, 300), the child is measured at ∞ × 300 but the adorner reports 0 × 0.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            Size measure = constraint;
            if (!Stretch)
            {
                measure = AdornedElement.RenderSize;
            }

            foreach (UIElement element in m_visuals)
            {
                element.Measure(measure);
            }

            if ((measure.Height == double.PositiveInfinity) || (measure.Width == double.PositiveInfinity))
            {
                measure = new Size(0, 0);
            }

            return measure;
        }

        /// <summary>
        /// The same DragEventArgs instance is raised again, so a handler on the adorned element
        /// that sets Handled also changes the args this adorner is still routing.
        /// </summary>
        private void ForwardEvent(DragEventArgs e)
        {
            if (!e.Handled && ForwardEvents)
            {
                m_element.RaiseEvent(e);
            }
        }

        /// <summary>
        /// Fresh args are built from the device, timestamp, button and routed event, with this
        /// adorner as Source. ClickCount is copied through reflection only when it differs from 1,
        /// so a double click still arrives as a double click. If the property lookup fails, the new
        /// args keep their default count.
        /// </summary>
        private void ForwardEvent(MouseButtonEventArgs e)
        {
            if (!e.Handled && ForwardEvents)
            {
                var fwArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton);
                fwArgs.RoutedEvent = e.RoutedEvent;
                fwArgs.Source = this;
                if (e.ClickCount != 1)
                {
                    PropertyInfo propertyInfo = typeof(MouseButtonEventArgs).GetProperty("ClickCount");
                    if (propertyInfo != null)
                    {
                        propertyInfo.SetValue(fwArgs, e.ClickCount, null);
                    }
                }
                m_element.RaiseEvent(fwArgs);
            }
        }

        /// <summary>
        /// Enter and leave args are rebuilt with the original RoutedEvent and this adorner as
        /// Source, then raised on the adorned element.
        /// </summary>
        private void ForwardEvent(MouseEventArgs e)
        {
            if (!e.Handled && ForwardEvents)
            {
                var fwEvent = new MouseEventArgs(e.MouseDevice, e.Timestamp);
                fwEvent.RoutedEvent = e.RoutedEvent;
                fwEvent.Source = this;
                m_element.RaiseEvent(fwEvent);
            }
        }

        /// <summary>
        /// Delta is carried over, so the adorned element scrolls by the same amount the wheel
        /// reported here.
        /// </summary>
        private void ForwardEvent(MouseWheelEventArgs e)
        {
            if (!e.Handled && ForwardEvents)
            {
                var fwEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
                fwEvent.RoutedEvent = e.RoutedEvent;
                fwEvent.Source = this;
                m_element.RaiseEvent(fwEvent);
            }
        }

        /// <summary>
        /// Content is two-way with the inner presenter. IsEnabled is two-way with the adorned
        /// element, so disabling either one disables both. The returned binding expressions are not
        /// used.
        /// </summary>
        private void SetBindings()
        {
            var contentBinding = new Binding()
            {
                Source = m_contentPresenter,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath(ContentPresenter.ContentProperty),
            };
            SetBinding(ContentProperty, contentBinding);

            var isEnableBind = new Binding()
            {
                Source = m_element,
                Mode = BindingMode.TwoWay,
                Path = new PropertyPath(IsEnabledProperty),
            };
            SetBinding(IsEnabledProperty, isEnableBind);
        }

        /// <summary>
        /// Collapsed, not Hidden, is used, so a hidden adorner takes no layout space. Because the
        /// method is public, callers can also force a resync.
        /// </summary>
        public void UpdateVisibility()
        {
            Visibility visibility = Visibility.Collapsed;
            bool isVisible = m_element.IsVisible;
            if (isVisible)
            {
                visibility = Visibility.Visible;
            }

            Visibility = visibility;
        }
        #endregion
    }
}
