/*
 * Grid view whose columns come from the search provider's fields, with one sortable column per
 * field in field order.
 */
using System.Windows.Data;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Platform.Resources;
using System.Windows.Controls;
using Lantedor.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    public abstract class SearchResultViewBase : GridView
    {
        protected SearchProviderBase SearchProvider { get; set; }

        /// <summary>
        /// Columns are appended, so calling this twice duplicates them. A NaN width auto-sizes the
        /// column. A field's data template takes precedence over a binding on its name through its
        /// display converter.
        /// </summary>
        public virtual void BuildView(IDatastoreProxy proxy)
        {
            foreach (Field field in SearchProvider.Fields)
            {
                var column = new SortableGridViewColumn
                    {
                        Header = field.Title,
                        Width = double.NaN,
                        IsVisible = field.IsVisible,
                    };


                if (field.DataTemplate != null)
                {
                    column.CellTemplate = field.DataTemplate;
                }
                else
                {
                    column.DisplayMemberBinding = new Binding(field.Name)
                        {
                            Converter = field.DisplayValueConverter,
                        };
                }

                Columns.Add(column);
            }
        }
    }
}
