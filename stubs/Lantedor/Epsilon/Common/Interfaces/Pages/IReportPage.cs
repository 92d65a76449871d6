// Stand-in for the client shell's page contract (the host framework is not here): a report page, whose results a map
// engine shows only when the page asks for a map.
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    public interface IReportPage
    {
        bool RequiresMappingEngine { get; }
    }
}
