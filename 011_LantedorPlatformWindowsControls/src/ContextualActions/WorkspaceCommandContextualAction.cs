namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Synergis.Common.Interfaces.Tiles;
    using Lantedor.Workspace.Commands;

    /// <summary>
    /// A contextual action which executes a workspace command
    /// </summary>
    public class WorkspaceCommandContextualAction : ContextualAction
    {
        #region Properties

        private IWorkspaceCommand m_command;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceCommandContextualAction"/> class.
        /// </summary>
        /// <param name="commandId">The command id.</param>
        /// <param name="supportedContexts">The supported contexts.</param>
        protected WorkspaceCommandContextualAction(Guid commandId, IList<Guid> supportedContexts)
        {
            Id = commandId;
            SupportedContexts = supportedContexts;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceCommandContextualAction"/> class.
        /// </summary>
        /// <param name="commandId">The command id.</param>
        /// <param name="supportedContexts">The supported contexts.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="group">The group.</param>
        public WorkspaceCommandContextualAction(Guid commandId, IList<Guid> supportedContexts, int priority, Guid group)
            : this(commandId, supportedContexts)
        {
            Priority = priority;
            Group = group;
        }

        /// <summary>
        /// Gets the command id
        /// </summary>
        /// <value></value>
        public override Guid Id { get; }


        /// <summary>
        /// Gets the supported contexts.
        /// </summary>
        /// <value></value>
        public override IList<Guid> SupportedContexts { get; }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public override void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            EnsureCommandRetrieved();
        }

        /// <summary>
        /// Gets the command parameters from the context
        /// </summary>
        /// <param name="context">The context.</param>
        public virtual object GetCommandParameters(IContextualActionContext context)
        {
            var tileContext = context as ITileContextualActionContext;
            if (tileContext != null)
            {
                return tileContext.State;
            }
            else
            {
                return ExtractEntities(Proxy, context, m_command.Scope);
            }
        }

        /// <summary>
        /// Constructs a contextual menu item based on the context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override System.Windows.Controls.MenuItem BuildMenuItem(IContextualActionContext context)
        {
            EnsureCommandRetrieved();

            var menu = new WorkspaceCommandMenuItem();
            menu.Initialize(Workspace);
            menu.Parameter = GetCommandParameters(context);
            menu.CommandId = Id;
            menu.IsInputGestureTextDisplayed = context is ITileContextualActionContext;

            return menu;
        }

        /// <summary>
        /// Determines whether this contextual action can be executed for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public override bool CanExecute(IContextualActionContext context)
        {
            var result = false;

            EnsureCommandRetrieved();

            if (m_command != null)
            {
                var evaluateEvent = new EvaluateCommandEventArgs(GetCommandParameters(context));
                m_command.Evaluate(evaluateEvent);
                result = evaluateEvent.CanExecute;
                if (evaluateEvent != null)
                {
                    if (evaluateEvent.OverridenIcon != null)
                    {
                        Icon = evaluateEvent.OverridenIcon;
                    }

                    if (!string.IsNullOrEmpty(evaluateEvent.OverridenName))
                    {
                        Name = evaluateEvent.OverridenName;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Executes this contextual action for the given context.
        /// </summary>
        /// <param name="context">The context.</param>
        public override bool Execute(IContextualActionContext context)
        {
            EnsureCommandRetrieved();

            if (m_command != null)
            {
                var executeEvent = new ExecuteCommandEventArgs(GetCommandParameters(context));
                m_command.Execute(executeEvent);

                return executeEvent.Handled;
            }

            return false;
        }

        #region Private methods

        /// <summary>
        /// Ensures the command is retrieved from the command manager.
        /// </summary>
        private void EnsureCommandRetrieved()
        {
            if (m_command == null)
            {
                m_command = Workspace.CommandManager[Id];
                if (m_command != null)
                {
                    Name = m_command.Name;
                    Icon = m_command.Icon;
                }
            }
        }

        #endregion
    }
}
