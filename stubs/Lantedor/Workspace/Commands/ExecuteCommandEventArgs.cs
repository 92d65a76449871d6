// Stand-in for the workspace host's command contract (the host framework is not here): runs a command for a parameter.
using System;

namespace Lantedor.Workspace.Commands
{
    public class ExecuteCommandEventArgs : EventArgs
    {
        public ExecuteCommandEventArgs()
        {
        }

        public ExecuteCommandEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public ExecuteCommandEventArgs(object parameter, object originalArgs)
        {
            Parameter = parameter;
            OriginalArgs = originalArgs;
        }

        public object Parameter { get; set; }

        /// <summary>
        /// The event data of the input that ran the command, if any.
        /// </summary>
        public object OriginalArgs { get; }

        /// <summary>
        /// The input event that ran the command, or null (a command given through code).
        /// </summary>
        public System.Windows.Input.InputEventArgs InputEvent => OriginalArgs as System.Windows.Input.InputEventArgs;

        public bool Handled { get; set; }
    }
}
