/*
 * Generic result view that stores the given provider so the base class can build columns from its
 * fields.
 */
using System.Windows;
using Lantedor.Platform.Windows.Controls.Search.Providers;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    public class SearchResultView<TSearchProvider> : SearchResultViewBase
        where TSearchProvider : SearchProviderBase
    {
        public SearchResultView(TSearchProvider searchProvider)
        {
            SearchProvider = searchProvider;
        }
    }
}
