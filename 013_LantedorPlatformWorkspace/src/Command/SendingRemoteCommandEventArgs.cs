using System;
using Lantedor.Workspace.Commands;

namespace Lantedor.Platform.Workspace.Command
{
    /// <summary>
    /// Event args for the <see cref="CommandManager"/>.
    /// </summary>
    public sealed class SendingRemoteCommandEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the command.
        /// </summary>
        public IWorkspaceCommand Command { get; private set; }

        /// <summary>
        /// Gets the command event args.
        /// </summary>
        public ExecuteCommandEventArgs CommandArgs { get; private set; }

        /// <summary>
        /// Gets the command context.
        /// </summary>
        public ICommandContext Context { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SendingRemoteCommandEventArgs"/> class.
        /// </summary>
        /// <param name="context">The command context.</param>
        /// <param name="command">The command.</param>
        /// <param name="commandArgs">The command event args.</param>
        public SendingRemoteCommandEventArgs(ICommandContext context, IWorkspaceCommand command, ExecuteCommandEventArgs commandArgs)
        {
            // The values are kept as given; no argument is checked for null.
            Context = context;
            Command = command;
            CommandArgs = commandArgs;
        }
    }
}
