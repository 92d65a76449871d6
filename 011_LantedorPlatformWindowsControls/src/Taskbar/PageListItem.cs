using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// The button of one page (its DataContext) in the <see cref="PageList"/>: clicking it activates the page, the
    /// middle button closes it, the mouse wheel scrolls the list.
    /// </summary>
    public class PageListItem : ContentControl
    {
    }
}
