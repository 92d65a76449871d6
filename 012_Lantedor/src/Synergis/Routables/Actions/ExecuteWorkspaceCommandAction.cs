using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>
    /// Executes a workspace command on the monitor of another workstation (the recipient).
    /// </summary>
    public class ExecuteWorkspaceCommandAction : RoutableAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecuteWorkspaceCommandAction"/> class.
        /// </summary>
        public ExecuteWorkspaceCommandAction()
            : base(ActionType.ExecuteWorkspaceCommand)
        {
        }

        /// <summary>
        /// Gets or sets the id of the command to execute.
        /// </summary>
        public Guid WorkspaceCommandId { get; set; }

        /// <summary>
        /// Gets or sets the parameter of the command.
        /// </summary>
        public object Parameter { get; set; }

        /// <summary>
        /// Gets or sets whether the key that gives the command went down (else up).
        /// </summary>
        public bool IsTransitionDown { get; set; }
    }
}
