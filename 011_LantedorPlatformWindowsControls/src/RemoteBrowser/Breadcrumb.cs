using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.RemoteBrowser
{
    /// <summary>
    /// Shows a path as a row of its segments, the last one selected; picking a segment selects it.
    /// </summary>
    public class Breadcrumb : ListBox
    {
        public Breadcrumb()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
            DisplayMemberPath = "Name";
            SelectionMode = SelectionMode.Single;
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Hidden);
        }

        /// <summary>
        /// Replaces the segments with <paramref name="range"/> (from the root down) and selects the last one.
        /// </summary>
        public void GoToRange(List<object> range)
        {
            Items.Clear();
            if (range == null)
            {
                return;
            }
            foreach (object segment in range)
            {
                Items.Add(segment);
            }
            if (Items.Count > 0)
            {
                SelectedIndex = Items.Count - 1;
            }
        }
    }
}
