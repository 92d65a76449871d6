// Stand-in for the client framework's command helper (the framework assembly is not here): carries out workspace
// commands with the handlers an object registered for them. Subscribed to a command manager, it answers the commands
// it has handlers for when the manager evaluates and executes them.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Commands;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Windows.Data.Commands
{
    public class CommandThunkHelper : ICommandThunk
    {
        private readonly Dictionary<Guid, CommandHandler> m_handlers = new Dictionary<Guid, CommandHandler>();
        private readonly List<IWorkspaceCommand> m_subscribedCommands = new List<IWorkspaceCommand>();

        public void AddCommandHandler(CommandHandler handler)
        {
            m_handlers[handler.CommandId] = handler;
        }

        /// <summary>
        /// Evaluates the command with its handler; false when there is none.
        /// </summary>
        public bool EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            CommandHandler handler;
            if (command == null || !m_handlers.TryGetValue(command.Id, out handler) || handler.EvaluateCommand == null)
            {
                return false;
            }
            handler.EvaluateCommand(command, args);
            return true;
        }

        /// <summary>
        /// Carries out the command with its handler; false when there is none.
        /// </summary>
        public bool ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            CommandHandler handler;
            if (command == null || !m_handlers.TryGetValue(command.Id, out handler) || handler.ExecuteCommand == null)
            {
                return false;
            }
            handler.ExecuteCommand(command, args);
            return true;
        }

        /// <summary>
        /// Answers the commands of the manager that have a handler here.
        /// </summary>
        public void Subscribe(ICommandManager commandManager)
        {
            foreach (Guid commandId in m_handlers.Keys)
            {
                IWorkspaceCommand command = commandManager[commandId];
                if (command != null && !m_subscribedCommands.Contains(command))
                {
                    command.EvaluateCommand += OnCommandEvaluate;
                    command.ExecuteCommand += OnCommandExecute;
                    m_subscribedCommands.Add(command);
                }
            }
        }

        public void Unsubscribe()
        {
            foreach (IWorkspaceCommand command in m_subscribedCommands)
            {
                command.EvaluateCommand -= OnCommandEvaluate;
                command.ExecuteCommand -= OnCommandExecute;
            }
            m_subscribedCommands.Clear();
        }

        private void OnCommandEvaluate(object sender, EvaluateCommandEventArgs e)
        {
            if (!e.Handled)
            {
                EvaluateCommand((IWorkspaceCommand)sender, e);
            }
        }

        private void OnCommandExecute(object sender, ExecuteCommandEventArgs e)
        {
            if (!e.Handled)
            {
                ExecuteCommand((IWorkspaceCommand)sender, e);
            }
        }
    }
}
