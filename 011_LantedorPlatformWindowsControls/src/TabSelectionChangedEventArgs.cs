using System;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Another tab of a ConfigurationTabControl was selected.
    /// </summary>
    public class TabSelectionChangedEventArgs : EventArgs
    {
        public TabSelectionChangedEventArgs(ConfigurationTabItem item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;
        }

        public ConfigurationTabItem Item { get; }

        public int ItemIndex { get; }
    }
}
