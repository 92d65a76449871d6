/*
 * Maps a search provider to its result view, and every provider gets a DefaultSearchResultView.
 */
using Lantedor.Platform.Windows.Controls.Search.Providers;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    public class SearchViewFactory
    {
        public static SearchResultViewBase GetView(SearchProviderBase searchProvider)
        {
            SearchResultViewBase result = new DefaultSearchResultView(searchProvider);

            return result;
        }
    }
}
