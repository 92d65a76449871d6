/*
 * Owns a VisualCollection that makes each added visual its child, and reports that collection to
 * WPF through VisualChildrenCount and GetVisualChild. Measuring gives each element unlimited room
 * so it takes its natural size, while the layer itself asks for no space. Arranging then places
 * each element at its Canvas offsets, at that natural size.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>
    /// A layer of a timeline that holds drawn visuals (events, ticks), each placed by its Canvas.Left and Canvas.Top.
    /// </summary>
    public class VisualsLayer : FrameworkElement, IDisposable
    {
        private readonly VisualCollection m_children;

        public VisualsLayer()
        {
            m_children = new VisualCollection(this);
        }

        protected override int VisualChildrenCount
        {
            get { return m_children.Count; }
        }

        public void AddChild(Visual visual)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(visual);
            // A visual can have only one visual parent, so it is first taken out of the other
            // layer's collection; adding it while it is still parented elsewhere would throw.
            if (parent is VisualsLayer layer && !ReferenceEquals(layer, this))
            {
                layer.m_children.Remove(visual);
            }
            // Adding a visual that is already here does nothing, so the collection never holds
            // duplicates.
            if (!m_children.Contains(visual))
            {
                m_children.Add(visual);
            }
            InvalidateArrange();
        }

        public void Clear()
        {
            m_children.Clear();
        }

        public void Dispose()
        {
            Clear();
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_children[index];
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (Visual visual in m_children)
            {
                if (visual is UIElement element)
                {
                    double left = System.Windows.Controls.Canvas.GetLeft(element);
                    double top = System.Windows.Controls.Canvas.GetTop(element);
                    // An unset Canvas.Left or Canvas.Top is NaN and counts as 0; for example, Left
                    // 120 with Top unset puts the element at (120, 0).
                    element.Arrange(new Rect(new Point(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top), element.DesiredSize));
                }
            }
            return finalSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (Visual visual in m_children)
            {
                (visual as UIElement)?.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            // The layer asks for zero size, so it takes only what its parent gives it, and its
            // children may reach beyond its bounds.
            return new Size();
        }
    }
}
