// Stand-in for the SDK's command contract (the framework assembly is not here): the handlers with which an object
// (a page, a view) evaluates and carries out one workspace command.
using System;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Common.Interfaces.Commands
{
    public class CommandHandler
    {
        public CommandHandler(Guid commandId, Action<IWorkspaceCommand, EvaluateCommandEventArgs> evaluateCommand, Action<IWorkspaceCommand, ExecuteCommandEventArgs> executeCommand)
        {
            CommandId = commandId;
            EvaluateCommand = evaluateCommand;
            ExecuteCommand = executeCommand;
        }

        public Guid CommandId { get; }

        public Action<IWorkspaceCommand, EvaluateCommandEventArgs> EvaluateCommand { get; }

        public Action<IWorkspaceCommand, ExecuteCommandEventArgs> ExecuteCommand { get; }
    }
}
