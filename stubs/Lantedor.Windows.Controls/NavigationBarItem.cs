// Stand-in for the WPF toolkit (not available here): an item of a navigation bar, its header and image shown, its
// content what it leads to.
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class NavigationBarItem
    {
        public object Content { get; set; }

        public object Header { get; set; }

        public ImageSource Image { get; set; }

        public override string ToString()
        {
            return Header != null ? Header.ToString() : base.ToString();
        }
    }
}
