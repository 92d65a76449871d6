/*
 * Hands handlers a single flag, fixed at construction, telling whether user input caused the
 * view-window change.
 */
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    using System;

    public class ViewWindowChangedEventArgs : EventArgs
    {
        public bool IsCausedByUserInput { get; private set; }

        public ViewWindowChangedEventArgs(bool isCausedByUserInput)
        {
            this.IsCausedByUserInput = isCausedByUserInput;
        }
    }
}
