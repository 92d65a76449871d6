// Stand-in for the map platform's contract (not available here): a page of a map background document, by number
// from 1.
namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class DocumentPage
    {
        public DocumentPage(int pageNumber)
        {
            PageNumber = pageNumber;
        }

        public int PageNumber { get; }
    }
}
