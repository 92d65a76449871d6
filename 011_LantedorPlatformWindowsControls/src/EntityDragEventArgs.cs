/*
 * Defines sealed event argument types for entity drag-enter, drag-over and drop, all deriving from
 * EntityDragDropEventArgs. The enter and over types pass the drag manager's BrowserItem event data
 * to the base as ProcessDragEventArgs<BrowserItem>.
 */
using System.Collections.Generic;
using System.Windows;
using Lantedor.Windows.Controls.DragDropManager;

namespace Lantedor.Platform.Windows.Controls
{
    public sealed class EntityDragEnterEventArgs : EntityDragDropEventArgs
    {
        public EntityDragEnterEventArgs(ProcessDragEnterEventArgs<BrowserItem> e)
            : base((ProcessDragEventArgs<BrowserItem>)e)
        {
        }
    }

    public sealed class EntityDragOverEventArgs : EntityDragDropEventArgs
    {
        public EntityDragOverEventArgs(ProcessDragOverEventArgs<BrowserItem> e)
            : base((ProcessDragEventArgs<BrowserItem>)e)
        {
        }
    }

    public sealed class EntityDroppedEventArgs : EntityDragDropEventArgs
    {
        /// <summary>
        /// The dropped type takes its values directly: a list of source items, one destination item
        /// and the key states.
        /// </summary>
        public EntityDroppedEventArgs(List<BrowserItem> source, BrowserItem destination, DragDropKeyStates keyStates)
            : base(source, destination, keyStates)
        {
        }
    }
}
