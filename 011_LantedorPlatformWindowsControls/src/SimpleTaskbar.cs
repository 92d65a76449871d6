namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    /// <summary>
    /// The taskbar of a monitor window that shows only its page list.
    /// </summary>
    public class SimpleTaskbar : Taskbar
    {
    }
}
