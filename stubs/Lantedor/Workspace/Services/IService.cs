// Stand-in for the workspace host's contract (the host framework is not here): a service that the workspace's service
// collection hands out by type.
namespace Lantedor.Workspace.Services
{
    public interface IService
    {
    }
}
