// Stand-in for the framework (the framework assembly is not here): what the workspace knows of a command: it tells when its input gestures change.
using System;
namespace Lantedor.Workspace.Commands
{
    public interface ICommandInfo
    {
        event EventHandler InputGesturesModified;

        /// <summary>
        /// The name of the command, as menus show it.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The id under which the command is registered (one of the WorkspaceCommands).
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The icon of the command as a shape (drawn in the foreground brush), or null.
        /// </summary>
        System.Windows.Media.Geometry ShapeGeometry { get; }

        /// <summary>
        /// The keys and mouse gestures that give the command.
        /// </summary>
        System.Windows.Input.InputGestureCollection InputGestures { get; }
    }
}
