// Stand-in for the directory client's user object (the framework assembly is not here): the logged-on user's search
// preferences (names that contain the text, 100 results a page, until he changes them).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.DSProxy.BO
{
    public class TBOUser
    {
        public SearchPreference SearchOptions { get; set; } = new SearchPreference();

        public class SearchPreference
        {
            public int PageSize { get; set; } = 100;

            public StringSearchMode SearchMode { get; set; } = StringSearchMode.Contains;
        }
    }
}
