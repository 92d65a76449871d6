// Stand-in for the SDK's search settings (the framework assembly is not here): how a user searches, from his search
// preferences; a user without preferences searches names that contain the text, 100 results a page.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public class SearchParameters
    {
        public int PageSize { get; set; } = 100;

        public StringSearchMode SearchMode { get; set; } = StringSearchMode.Contains;
    }
}
