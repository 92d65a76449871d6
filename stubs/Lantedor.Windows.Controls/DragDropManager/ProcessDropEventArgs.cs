// Stand-in for the WPF toolkit's drag and drop manager (not available here): a drop on the list box.
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Windows.Controls.DragDropManager
{
    public class ProcessDropEventArgs<T> : ProcessDragEventArgs<T> where T : class
    {
        public ProcessDropEventArgs(DragEventArgs dragEventArgs, List<T> dataItems, T destination, DragDropEffects allowedEffects)
            : base(dragEventArgs, dataItems, destination, allowedEffects)
        {
        }
    }
}
