using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The items a provider of the entity browser added.
    /// </summary>
    public class ItemsAddedEventArgs : EventArgs
    {
        public ItemsAddedEventArgs(IEnumerable<BrowserItem> items)
        {
            Items = items;
        }

        public IEnumerable<BrowserItem> Items { get; }
    }
}
