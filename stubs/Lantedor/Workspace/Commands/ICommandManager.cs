// Stand-in for the framework (the framework assembly is not here): the workspace's commands: it finds them by id, evaluates and executes them in a context, and tells when their state must be evaluated again.
using System;
namespace Lantedor.Workspace.Commands
{
    public interface ICommandManager
    {
        IWorkspaceCommand this[Guid commandId] { get; }

        event EventHandler<CommandInvalidatedEventArgs> CommandInvalidated;

        EvaluateCommandEventArgs EvaluateCommand(Guid commandId, object context);

        EvaluateCommandEventArgs EvaluateCommand(Guid commandId, object context, ICommandThunk thunk);

        void ExecuteCommand(Guid commandId, object context);

        void ExecuteCommand(Guid commandId, object context, ICommandThunk thunk);

        void InvalidateCommand(Guid commandId);

        void InvalidateCommand(Guid commandId, object context);

        void ExecuteCommand(Guid commandId);

        /// <summary>The commands of the workspace, by id.</summary>
        System.Collections.Generic.IDictionary<Guid, IWorkspaceCommand> Commands { get; }

        /// <summary>Processes the input the input manager (a keyboard, a CCTV keyboard, a joystick) receives.</summary>
        void RegisterInputManager(Lantedor.Synergis.Common.Interfaces.Services.IKeyboardInputManagerService inputManager);

        void UnregisterInputManager(Lantedor.Synergis.Common.Interfaces.Services.IKeyboardInputManagerService inputManager);

        /// <summary>Runs <paramref name="handler"/> when the user types the text command <paramref name="name"/> (such as ".loaddiag").</summary>
        void RegisterHandler(string name, Action handler);
    }
}
