using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Utils;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
  /// <summary>
  /// Encapsulates the description of a workspace command.
  /// </summary>
  [SupportedApplicationType(Synergis.Common.Enumerations.ApplicationType.Server, Synergis.Common.Enumerations.ApplicationType.Desktop )]
  public abstract class WorkspaceCommand : CommandInfo, IWorkspaceCommand
  {
    #region Protected Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkspaceCommand"/> class.
    /// </summary>
    protected WorkspaceCommand(Lantedor.Workspace.IWorkspace workspace)
      : base(workspace)
    {
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the type of the argument.
    /// </summary>
    /// <value>The type of the argument.</value>
    public virtual Type ArgumentType
    {
      get { return null; }
    }
    /// <summary>
    /// Gets a value indicating whether this command can be executed locally or not.
    /// </summary>
    public virtual bool IsLocalOnly
    {
      get { return true; }
    }

    /// <summary>
    /// Gets a value indicating whether the command is visible.
    /// </summary>
    public override bool IsVisible
    {
      get
      {
        return FeatureAvailabilityManager.Instance.IsAvailable(GetType());
      }
    }

    /// <summary>
    /// Gets the priority of the command.
    /// </summary>
    public virtual int Priority
    {
      get { return 0; }
    }

    /// <summary>
    /// Gets the scope of this command.
    /// </summary>
    public virtual CommandScope Scope
    {
      get { return CommandScope.OpenedTask; }
    }

    /// <summary>
    /// Gets the datastore proxy.
    /// </summary>
    public IDatastoreProxy Proxy
    {
      get { return Workspace.Proxy; }
    }

    /// <summary>
    /// Gets the workspace that this command is from.
    /// </summary>
    public new IWorkspace Workspace
    {
      get { return base.Workspace as IWorkspace; }
    }

    #endregion Public Properties


    #region Public Events

    /// <summary>
    /// Occurs when the command's reachability (CanExecute) needs to be evaluated.
    /// </summary>
    public event EventHandler<EvaluateCommandEventArgs> EvaluateCommand
    {
      add
      {
        m_wkeEvaluate = WeakMulticastDelegate.CombineUnique(m_wkeEvaluate, value);
      }
      remove
      {
        m_wkeEvaluate = WeakMulticastDelegate.Remove(m_wkeEvaluate, value);
      }
    }

    /// <summary>
    /// Occurs when the command is executed.
    /// </summary>
    public event EventHandler<ExecuteCommandEventArgs> ExecuteCommand
    {
      add
      {
        m_wkeExecute = WeakMulticastDelegate.CombineUnique(m_wkeExecute, value);
      }
      remove
      {
        m_wkeExecute = WeakMulticastDelegate.Remove(m_wkeExecute, value);
      }
    }

    #endregion Public Events

    #region Public Methods

    /// <summary>
    /// Raises the <see cref="EvaluateCommand"/> event.
    /// </summary>
    public virtual void Evaluate(EvaluateCommandEventArgs args)
    {
      m_wkeEvaluate?.InvokeSafe(args);
    }

        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Supports Keyboard, MenuToolbar, ButtonToolbar & Context
            return ((gestureType & CommandGesturesType.Keyboard) == CommandGesturesType.Keyboard ||
                       (gestureType & CommandGesturesType.MenuToolbar) == CommandGesturesType.MenuToolbar ||
                       (gestureType & CommandGesturesType.ButtonToolbar) == CommandGesturesType.ButtonToolbar ||
                       (gestureType & CommandGesturesType.Context) == CommandGesturesType.Context);
        }

        /// <summary>
        /// Raises the <see cref="ExecuteCommand"/> event.
        /// </summary>
        public virtual void Execute(ExecuteCommandEventArgs args)
    {
      m_wkeExecute?.InvokeSafe(args);
    }

    /// <summary>
    /// Extract parameter GUIDs.
    /// </summary>
    /// <param name="proxy">The proxy.</param>
    /// <param name="parameter">The parameter.</param>
    /// <returns>List of entity GUIDs</returns>
    protected IList<Guid> ExtractParameterGuids(IDatastoreProxy proxy, object parameter)
    {
        List<Guid> guids = new List<Guid>();

        if (parameter is Guid)
        {
            guids.Add((Guid)parameter);
        }
        else if (parameter is IList<Guid>)
        {
            guids.AddRange((IList<Guid>)parameter);
        }
        else if (parameter is IBOEntity)
        {
            guids.Add((parameter as IBOEntity).EntityGuid);
        }
        else if (parameter is ITileState)
        {
            var content = ((ITileState) parameter).Content;
            if (content != null)
            {
                if (Scope != CommandScope.Action)
                {
                    if (proxy != null)
                    {
                        var apg = ContentHelper.FindAssociatedAPG(proxy, content);

                        if (apg != null)
                        {
                            guids.Add(apg.EntityGuid);
                        }
                    }

                    if (guids.Count == 0)
                    {
                        var entityGuid = ContentHelper.FindAssociatedEntityGuid(content);
                        if (entityGuid != Guid.Empty)
                        {
                            guids.Add(entityGuid);
                        }
                    }
                }

                var tileContent = content.Current as IEntityContent;
                if (tileContent != null && Scope != CommandScope.Element)
                {
                  guids.Add(tileContent.EntityGuid);
                }
            }
        }

        // Remove duplicates
        guids = guids.Distinct().ToList();

        if (guids.Contains(Guid.Empty))
        {
            guids.Remove(Guid.Empty);
        }

        return guids;
    }
    #endregion

    #region Private Fields
    private WeakMulticastDelegate m_wkeEvaluate;
    private WeakMulticastDelegate m_wkeExecute;

    #endregion Private Fields
  }
}
