// Stand-in for the client shell's page contract (the host framework is not here): a page that lists events (report
// rows), of which the user selects some; a map engine shows them on its map.
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IEventPage
    {
        IEventRowCollection Events { get; }

        IEventRowCollection SelectedEvents { get; }
    }
}
