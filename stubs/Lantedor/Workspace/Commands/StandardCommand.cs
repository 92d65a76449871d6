// Stand-in for the workspace host's standard commands (the host framework is not here): a command of the workspace
// itself, carried out by the object its scope gives (the workspace for the options, the monitor for sorting its pages).
using System;

namespace Lantedor.Workspace.Commands
{
    public sealed class StandardCommand : CommandInfo, IWorkspaceCommand
    {
        public StandardCommand(IWorkspace workspace, Guid id, string name, CommandScope scope)
            : base(workspace)
        {
            Id = id;
            Name = name;
            Scope = scope;
        }

        public CommandScope Scope { get; }

        public int Priority => 0;

        public bool IsLocalOnly => true;

        public Type ArgumentType => null;

        public event EventHandler<EvaluateCommandEventArgs> EvaluateCommand;

        public event EventHandler<ExecuteCommandEventArgs> ExecuteCommand;

        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            return (gestureType & (CommandGesturesType.MenuToolbar | CommandGesturesType.ButtonToolbar)) != 0;
        }

        public void Evaluate(EvaluateCommandEventArgs args)
        {
            EvaluateCommand?.Invoke(this, args);
        }

        public void Execute(ExecuteCommandEventArgs args)
        {
            ExecuteCommand?.Invoke(this, args);
        }
    }
}
