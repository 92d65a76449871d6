// Stand-in for the WPF toolkit (not available here): a list view whose items are sorted by the property shown
// in a column when the user clicks that column's header (again to reverse the order).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Lantedor.Windows.Controls
{
    public class SortableListView : ListView
    {
        private string m_sortProperty;
        private ListSortDirection m_sortDirection = ListSortDirection.Ascending;

        public SortableListView()
        {
            AddHandler(GridViewColumnHeader.ClickEvent, new RoutedEventHandler(OnColumnHeaderClick));
        }

        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var header = e.OriginalSource as GridViewColumnHeader;
            var binding = header?.Column?.DisplayMemberBinding as Binding;
            if (binding?.Path == null)
            {
                return;
            }
            string property = binding.Path.Path;
            m_sortDirection = property == m_sortProperty && m_sortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
            m_sortProperty = property;

            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource ?? Items);
            using (view.DeferRefresh())
            {
                view.SortDescriptions.Clear();
                view.SortDescriptions.Add(new SortDescription(property, m_sortDirection));
            }
        }
    }
}
