// Stand-in for the platform's workspace contract (the framework assembly is not here): a workspace that gives plug-ins
// the SDK engine over its connection to the directory.
namespace Lantedor.Platform.Interfaces.Workspace
{
    public interface IWorkspaceSdkSupport
    {
        /// <summary>
        /// The SDK engine (Lantedor.Sdk.Engine), once the workspace has its proxy.
        /// </summary>
        object Sdk { get; }
    }
}
