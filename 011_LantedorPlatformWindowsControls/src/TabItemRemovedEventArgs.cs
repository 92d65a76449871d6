using System;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The tab at ItemIndex was removed from a ConfigurationTabControl.
    /// </summary>
    public class TabItemRemovedEventArgs : EventArgs
    {
        public TabItemRemovedEventArgs(int itemIndex)
        {
            ItemIndex = itemIndex;
        }

        protected TabItemRemovedEventArgs()
        {
        }

        public int ItemIndex { get; protected set; }
    }
}
