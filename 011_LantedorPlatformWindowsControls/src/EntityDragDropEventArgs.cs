using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Windows.Controls.DragDropManager;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An abstract class for drag drop events.
    /// </summary>
    public abstract class EntityDragDropEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the destination item.
        /// </summary>
        public BrowserItem Destination
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the drag drop Effects.
        /// </summary>
        public DragDropEffects Effects
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the keystates attached to the drag and drop operation.
        /// </summary>
        public DragDropKeyStates KeyStates
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the list of items being draged.
        /// </summary>
        public List<BrowserItem> SourceItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the underlying drag drop event args.
        /// </summary>
        protected internal ProcessDragEventArgs<BrowserItem> UnderlyingEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the EntityDragDropEventArgs class.
        /// </summary>
        protected EntityDragDropEventArgs(List<BrowserItem> source, BrowserItem destination, DragDropKeyStates keyStates)
        {
            UnderlyingEvent = null;

            SourceItems = source;
            Destination = destination;
            KeyStates = keyStates;
        }

        /// <summary>
        /// Initializes a new instance of the EntityDragDropEventArgs class.
        /// </summary>
        protected EntityDragDropEventArgs(ProcessDragEventArgs<BrowserItem> e)
        {
            UnderlyingEvent = e;
            SourceItems = e.DataItems;
            Destination = e.Destination;
            KeyStates = e.KeyStates;
        }

        /// <summary>
        /// Returns the position of the mouse relative to an element on the screen.
        /// </summary>
        public Point GetPosition(IInputElement relativeTo)
        {
            if (UnderlyingEvent != null)
                return UnderlyingEvent.GetPosition(relativeTo);

            return default(Point);
        }
    }
}
