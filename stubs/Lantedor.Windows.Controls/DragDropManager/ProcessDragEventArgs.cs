// Stand-in for the WPF toolkit's drag and drop manager (not available here): what a drag over a list box carries.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Windows.Controls.DragDropManager
{
    public class ProcessDragEventArgs<T> : EventArgs where T : class
    {
        private readonly DragEventArgs m_dragEventArgs;

        public ProcessDragEventArgs(DragEventArgs dragEventArgs, List<T> dataItems, T destination, DragDropEffects allowedEffects)
        {
            m_dragEventArgs = dragEventArgs;
            DataItems = dataItems;
            Destination = destination;
            AllowedEffects = allowedEffects;
            KeyStates = dragEventArgs != null ? dragEventArgs.KeyStates : DragDropKeyStates.None;
            Effects = allowedEffects;
        }

        public List<T> DataItems { get; private set; }

        public T Destination { get; private set; }

        public DragDropEffects AllowedEffects { get; private set; }

        public DragDropKeyStates KeyStates { get; private set; }

        public DragDropEffects Effects { get; set; }

        public Point GetPosition(IInputElement relativeTo)
        {
            return m_dragEventArgs != null ? m_dragEventArgs.GetPosition(relativeTo) : default(Point);
        }
    }
}
