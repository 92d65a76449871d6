/*
 * Abstract base for workspace command groups, which inherit the workspace wiring and events of
 * WorkspaceCommand but accept no input gesture type.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
  public abstract class WorkspaceCommandGroup : WorkspaceCommand, IWorkspaceCommandGroup
  {
    #region Protected Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkspaceCommandGroup"/> class.
    /// </summary>
    protected WorkspaceCommandGroup(IWorkspace workspace)
      : base(workspace)
    {
    }
    public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
    {
      // Returns false for every flag combination, whereas the base accepts Keyboard, MenuToolbar,
      // ButtonToolbar or Context.
      return false;
    }

    #endregion Protected Constructors
  }
}
