// Stand-in for the WPF toolkit (not available here): an adorner that shows a content over the whole adorned element.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class AdornerContentPresenter : Adorner
    {
        private readonly ContentPresenter m_presenter;

        public AdornerContentPresenter(UIElement adornedElement, object content)
            : base(adornedElement)
        {
            m_presenter = new ContentPresenter { Content = content };
            AddVisualChild(m_presenter);
        }

        public object Content => m_presenter.Content;

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => m_presenter;

        protected override Size MeasureOverride(Size constraint)
        {
            m_presenter.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_presenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
