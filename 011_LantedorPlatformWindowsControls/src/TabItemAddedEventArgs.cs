using System;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A tab was added to a ConfigurationTabControl at ItemIndex.
    /// </summary>
    public class TabItemAddedEventArgs : EventArgs
    {
        public TabItemAddedEventArgs(int itemIndex)
        {
            ItemIndex = itemIndex;
        }

        public int ItemIndex { get; protected set; }
    }
}
