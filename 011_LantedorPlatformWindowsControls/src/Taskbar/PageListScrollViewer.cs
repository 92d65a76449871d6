using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// The scroll viewer of the <see cref="PageList"/>'s pages, which the mouse wheel over a page scrolls one line at a
    /// time, across or down as the list is laid out.
    /// </summary>
    public class PageListScrollViewer : ScrollViewer
    {
        public void ScrollUp()
        {
            LineUp();
        }

        public void ScrollDown()
        {
            LineDown();
        }

        public void ScrollLeft()
        {
            LineLeft();
        }

        public void ScrollRight()
        {
            LineRight();
        }
    }
}
