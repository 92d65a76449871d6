// Stand-in for the framework (the framework assembly is not here): the parameter, scope and target monitor a command runs with.
using Lantedor.Workspace.Monitors;
namespace Lantedor.Workspace.Commands
{
    public class CommandContext : ICommandContext
    {
        public CommandContext(object parameter, CommandScope? scope)
        {
            Parameter = parameter;
            Scope = scope;
        }

        public object Parameter { get; }

        public CommandScope? Scope { get; }

        public IMonitor TargetMonitor { get; set; }

        public Lantedor.Workspace.Pages.IPage TargetPage { get; set; }
    }
}
