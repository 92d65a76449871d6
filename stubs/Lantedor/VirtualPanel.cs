// Stand-in for the framework's WPF panels (the framework assembly is not here): a panel that realizes only the items its
// derived panel picks: at each measure it hands the items of its ItemsControl to RealizeOverride and shows the elements
// returned (an element, or a sequence of elements).
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor
{
    public abstract class VirtualPanel : Panel
    {
        private object m_state;

        protected abstract object RealizeOverride(IEnumerable items, object state);

        protected override Size MeasureOverride(Size availableSize)
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            object realized = RealizeOverride(owner != null ? owner.Items : (IEnumerable)new object[0], m_state);
            m_state = realized;
            InternalChildren.Clear();
            if (realized is UIElement element)
            {
                InternalChildren.Add(element);
            }
            else if (realized is IEnumerable elements)
            {
                foreach (object item in elements)
                {
                    if (item is UIElement child)
                    {
                        InternalChildren.Add(child);
                    }
                }
            }
            var desired = new Size();
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                desired.Width = System.Math.Max(desired.Width, child.DesiredSize.Width);
                desired.Height += child.DesiredSize.Height;
            }
            return desired;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double top = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(0, top, finalSize.Width, child.DesiredSize.Height));
                top += child.DesiredSize.Height;
            }
            return finalSize;
        }
    }
}
