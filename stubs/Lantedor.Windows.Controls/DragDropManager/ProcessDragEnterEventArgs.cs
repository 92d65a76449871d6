// Stand-in for the WPF toolkit's drag and drop manager (not available here): a drag entering the list box.
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Windows.Controls.DragDropManager
{
    public class ProcessDragEnterEventArgs<T> : ProcessDragEventArgs<T> where T : class
    {
        public ProcessDragEnterEventArgs(DragEventArgs dragEventArgs, List<T> dataItems, T destination, DragDropEffects allowedEffects)
            : base(dragEventArgs, dataItems, destination, allowedEffects)
        {
        }
    }
}
