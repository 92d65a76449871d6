// Stand-in for the workspace host's page contract (the host framework is not here): the alarm monitoring page.
namespace Lantedor.Sentinel.Common.Interfaces.Pages
{
    public interface IAlarmPage
    {
    }
}
