// Stand-in for the platform's command contract (the framework assembly is not here): a plug-in that carries out the
// commands sent to monitors that are not workstations of the directory (an analog monitor wall...).
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Interfaces.Commands
{
    public interface ICommandManagerHandler
    {
        bool CanExecuteRemoteCommand(int monitor);

        void ExecuteRemoteCommand(int monitor, IWorkspaceCommand command, ExecuteCommandEventArgs args, out string message);

        /// <summary>
        /// Tells the handler the monitor the commands now target.
        /// </summary>
        void UpdateCommandContext(ICommandManagerContext context);
    }
}
