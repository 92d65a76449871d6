// Stand-in for the WPF toolkit's drag and drop manager (not available here): a drag moving over the list box.
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Windows.Controls.DragDropManager
{
    public class ProcessDragOverEventArgs<T> : ProcessDragEventArgs<T> where T : class
    {
        public ProcessDragOverEventArgs(DragEventArgs dragEventArgs, List<T> dataItems, T destination, DragDropEffects allowedEffects)
            : base(dragEventArgs, dataItems, destination, allowedEffects)
        {
        }
    }
}
