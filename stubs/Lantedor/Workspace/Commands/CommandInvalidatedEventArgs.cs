// Stand-in for the framework (the framework assembly is not here): a command whose state must be evaluated again, in a context.
using System;

namespace Lantedor.Workspace.Commands
{
    public class CommandInvalidatedEventArgs : EventArgs
    {
        public CommandInvalidatedEventArgs(IWorkspaceCommand command, object context)
        {
            Command = command;
            Context = context;
        }

        public IWorkspaceCommand Command { get; }

        /// <summary>
        /// The context in which the command was invalidated.
        /// </summary>
        public object Context { get; }
    }
}
