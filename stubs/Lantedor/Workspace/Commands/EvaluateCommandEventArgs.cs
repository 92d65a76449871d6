// Stand-in for the workspace host's command contract (the host framework is not here): asks a command whether it can
// run for a parameter.
using System;

namespace Lantedor.Workspace.Commands
{
    public class EvaluateCommandEventArgs : EventArgs
    {
        public EvaluateCommandEventArgs()
        {
        }

        public EvaluateCommandEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; set; }

        public bool CanExecute { get; set; }

        public bool Handled { get; set; }

        /// <summary>
        /// The icon the command shows for this parameter instead of its own, or null.
        /// </summary>
        public System.Windows.Media.ImageSource OverridenIcon { get; set; }

        /// <summary>
        /// The name the command shows for this parameter instead of its own, or null.
        /// </summary>
        public string OverridenName { get; set; }
    }
}
