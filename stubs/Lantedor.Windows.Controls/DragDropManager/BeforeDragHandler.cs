// Stand-in for the WPF toolkit's drag and drop manager (not available here): builds the payload of a drag, or cancels it.
namespace Lantedor.Windows.Controls.DragDropManager
{
    public delegate object BeforeDragHandler(object source, out bool cancel);
}
