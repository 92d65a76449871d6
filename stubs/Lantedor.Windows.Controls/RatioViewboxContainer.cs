// Stand-in for the WPF toolkit (not available here): a container that scales its child to its own size through a Viewbox.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class RatioViewboxContainer : Decorator
    {
        readonly Viewbox m_viewbox = new Viewbox();

        public RatioViewboxContainer()
        {
            base.Child = m_viewbox;
        }

        public override UIElement Child
        {
            get { return m_viewbox.Child; }
            set { m_viewbox.Child = value; }
        }
    }
}
