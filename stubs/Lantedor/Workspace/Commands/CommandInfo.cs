// Stand-in for the workspace host's command base (the host framework is not here): a command of a workspace.
using System;

namespace Lantedor.Workspace.Commands
{
    public abstract class CommandInfo : ICommandInfo
    {
        protected CommandInfo(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public IWorkspace Workspace { get; }

        /// <summary>
        /// Whether the command is shown; a command is shown unless it says otherwise.
        /// </summary>
        public virtual bool IsVisible => true;

        /// <summary>
        /// Whether the command can be given through this kind of gesture.
        /// </summary>
        public abstract bool IsInputGestureTypeSupported(CommandGesturesType gestureType);

        /// <summary>
        /// Raised when the input gestures (keys, menus) that give the command change.
        /// </summary>
        public event EventHandler InputGesturesModified;

        protected void OnInputGesturesModified()
        {
            InputGesturesModified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The icon of the command.
        /// </summary>
        public System.Windows.Media.ImageSource Icon { get; protected set; }

        /// <summary>
        /// The name of the command, as menus show it.
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// The id under which the command is registered.
        /// </summary>
        public Guid Id { get; protected set; }

        /// <summary>
        /// The icon of the command as a shape, or null.
        /// </summary>
        public System.Windows.Media.Geometry ShapeGeometry { get; protected set; }

        /// <summary>
        /// The keys and mouse gestures that give the command; OnInputGesturesModified tells of a change.
        /// </summary>
        public System.Windows.Input.InputGestureCollection InputGestures { get; } = new System.Windows.Input.InputGestureCollection();
    }
}
