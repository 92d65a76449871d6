using System;

namespace Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems
{
    /// <summary>
    /// Tells of a change of a typed field item.
    /// </summary>
    public class TypedFieldEventArgs : EventArgs
    {
        public TypedFieldEventArgs(TypedFieldItem item)
        {
            Item = item;
        }

        /// <summary>
        /// Gets the item that changed.
        /// </summary>
        public TypedFieldItem Item { get; private set; }
    }
}
