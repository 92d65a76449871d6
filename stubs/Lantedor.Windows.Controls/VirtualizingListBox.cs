// Stand-in for the WPF toolkit (not available here): a list box over a virtualizing item source, which scrolls to an
// index and selects a given set of items.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    public class VirtualizingListBox : ListBox, IDisposable
    {
        public static readonly DependencyProperty IsVirtualSelectionEnabledProperty = DependencyProperty.Register("IsVirtualSelectionEnabled", typeof(bool), typeof(VirtualizingListBox), new PropertyMetadata(false));

        public static readonly DependencyProperty PageSizeProperty = DependencyProperty.Register("PageSize", typeof(int), typeof(VirtualizingListBox), new PropertyMetadata(100));

        public VirtualizingListBox()
        {
            VirtualizingStackPanel.SetIsVirtualizing(this, true);
            VirtualizingStackPanel.SetVirtualizationMode(this, VirtualizationMode.Recycling);
        }

        /// <summary>
        /// Gets or sets whether the selection is kept on the items of a virtualizing source rather than on its rows.
        /// </summary>
        public bool IsVirtualSelectionEnabled
        {
            get { return (bool)GetValue(IsVirtualSelectionEnabledProperty); }
            set { SetValue(IsVirtualSelectionEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of items the source loads at a time.
        /// </summary>
        public int PageSize
        {
            get { return (int)GetValue(PageSizeProperty); }
            set { SetValue(PageSizeProperty, value); }
        }

        public virtual void Dispose()
        {
            ItemsSource = null;
        }

        /// <summary>
        /// Scrolls so that the row at the index shows; an index out of the items does nothing.
        /// </summary>
        public void ScrollToIndex(int index)
        {
            if (index < 0 || index >= Items.Count)
            {
                return;
            }
            object item = Items[index];
            if (item != null)
            {
                ScrollIntoView(item);
            }
        }

        public void ScrollToTop()
        {
            FindScrollViewer(this)?.ScrollToTop();
        }

        public new bool SetSelectedItems(IEnumerable selectedItems)
        {
            return base.SetSelectedItems(selectedItems);
        }

        private static ScrollViewer FindScrollViewer(DependencyObject element)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                ScrollViewer found = child as ScrollViewer ?? FindScrollViewer(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
