// Stand-in for the WPF toolkit (not available here): a row of segment buttons, one for each item, the selected one
// pressed.
using System;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public class SegmentToolbar : ListBox, IDisposable
    {
        public SegmentToolbar()
        {
            SelectionMode = SelectionMode.Single;
        }

        public void Dispose()
        {
            ItemsSource = null;
        }
    }
}
