using System;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Defines an event argument that contains a boolean value.
    /// </summary>
    public class BoolEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the BoolEventArgs class.
        /// </summary>
        /// <param name="value">Value of the argument.</param>
        public BoolEventArgs(bool value)
        {
            Value = value;
        }

        /// <summary>
        /// Gets or sets the value of the event argument.
        /// </summary>
        public bool Value
        {
            get;
            set;
        }
    }
}
