/*
 * Concrete result view bound to the base provider type, with no added behavior.
 */
using Lantedor.Platform.Windows.Controls.Search.Providers;

namespace Lantedor.Platform.Windows.Controls.Search.Views
{
    public sealed class DefaultSearchResultView : SearchResultView<SearchProviderBase>
    {
        public DefaultSearchResultView(SearchProviderBase searchProvider) : base(searchProvider)
        {
        }
    }
}
