/*
 * Concrete search filter that uses the inherited default filter set unchanged.
 */
namespace Lantedor.Platform.Windows.Controls.Search.Filters
{
    public class DefaultSearchFilter : SearchFilterBase
    {
        #region Constructors

        public DefaultSearchFilter()
        {
        }

        #endregion Constructors
    }
}
