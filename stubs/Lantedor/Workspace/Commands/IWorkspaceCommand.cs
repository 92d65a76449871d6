// Stand-in for the workspace host's command contract (the host framework is not here): a command that the workspace's
// command manager evaluates and runs.
using System;

namespace Lantedor.Workspace.Commands
{
    public interface IWorkspaceCommand : ICommandInfo
    {
        CommandScope Scope { get; }

        int Priority { get; }

        bool IsLocalOnly { get; }

        Type ArgumentType { get; }

        event EventHandler<EvaluateCommandEventArgs> EvaluateCommand;

        event EventHandler<ExecuteCommandEventArgs> ExecuteCommand;

        void Evaluate(EvaluateCommandEventArgs args);

        void Execute(ExecuteCommandEventArgs args);

        System.Windows.Media.ImageSource Icon { get; }
    }
}
