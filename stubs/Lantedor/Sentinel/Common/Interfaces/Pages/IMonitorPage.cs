// Stand-in for the client shell's page contract (the host framework is not here): the monitoring page (task), whose tiles show live video and events.
namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    public interface IMonitorPage : Lantedor.Workspace.Pages.IPage
    {
    }
}
