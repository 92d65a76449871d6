// Stand-in for the framework (the framework assembly is not here): where a command is evaluated or executed: its parameter, its scope and the monitor it targets.
using Lantedor.Workspace.Monitors;
namespace Lantedor.Workspace.Commands
{
    public interface ICommandContext
    {
        object Parameter { get; }

        CommandScope? Scope { get; }

        IMonitor TargetMonitor { get; }

        /// <summary>
        /// The page the command targets instead of the active page of the monitor, or null.
        /// </summary>
        Lantedor.Workspace.Pages.IPage TargetPage { get; }
    }
}
