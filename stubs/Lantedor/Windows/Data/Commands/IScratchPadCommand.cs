// Stand-in for the UI framework's command contract (the framework assembly is not here): a command that takes the
// number typed before it (the scratchpad) as its parameter, such as showing entity number N.
using System.Windows.Input;

namespace Lantedor.Windows.Data.Commands
{
    public interface IScratchPadCommand : Lantedor.Workspace.Commands.IWorkspaceCommand
    {
        /// <summary>
        /// Whether the key gives the command (a digit it accepts, its own gesture).
        /// </summary>
        bool IsInputSupported(KeyEventArgs args);
    }
}
