// Stand-in for the client workspace's module contract (the host framework is not here): a module of a security client.
namespace Lantedor.Epsilon.Common.Interfaces.Modules
{
    public interface IModule : Lantedor.Workspace.Modules.IModule
    {
    }
}
