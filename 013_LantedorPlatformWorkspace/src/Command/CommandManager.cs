/*
 * Routes workspace commands either to the local workspace through the base command manager or to a
 * remote monitor as an action, depending on the shared CommandManagerContext. Input events and
 * dispatch calls first update the context's selected monitor, tile and entity, and then check
 * IsLocal. Setting the context's Monitor recomputes IsLocal, so selecting a monitor changes where
 * later commands go. Remote sends look up the target monitor entity through Proxy, which
 * Initialize sets, and fall back to the registered handlers when the datastore has no such
 * monitor. ExtractCommandThunk resolves the local target of a command from its scope.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Monitors;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core.Actions;
using Lantedor.Platform.Interfaces.Commands;
using Lantedor.Sentinel.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Workspace.Commands;
using ICommandManager = Lantedor.Epsilon.Common.Interfaces.Commands.ICommandManager;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using System.Windows;
using Lantedor.Windows.Data.Commands;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace.Pages;
using Lantedor.Windows.Data.Input;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using IWorkspaceCommand = Lantedor.Workspace.Commands.IWorkspaceCommand;
using WorkspaceCommandManager = Lantedor.Workspace.Commands.CommandManager;

namespace Lantedor.Platform.Workspace.Command
{
    public static class CommandExtensions
    {

        /// <summary>
        /// Reports whether an input event is a key press rather than a release, for the three input
        /// kinds that carry a transition. Any other type gives false, and so does a null argument,
        /// since every type test fails on null.
        /// </summary>
        public static Boolean IsTransitionDown(this InputEventArgs inputArgs)
        {
            if (inputArgs is KeyEventArgs)
            {
                return ((KeyEventArgs)inputArgs).IsDown;
            }

            if (inputArgs is CctvKeyboardEventArgs)
            {
                return ((CctvKeyboardEventArgs)inputArgs).KeyTransition == KeyTransition.Down;
            }

            if (inputArgs is RemoteCommandEventArgs)
            {
                return ((RemoteCommandEventArgs) inputArgs).IsTransitionDown;
            }

            return false;
        }
    }

    /// <summary>
    /// Provides a way to manage commands.
    /// </summary>
    public class CommandManager : WorkspaceCommandManager, ICommandManager
    {
        #region Properties

        /// <summary>
        /// Gets the command manager context.
        /// </summary>
        public ICommandManagerContext Context
        {
            get
            {
                return m_context;
            }
        }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }

        #endregion

        #region Members

        private readonly ICommandManagerContext m_context;//!< The Commands Context object.
        /// <summary>
        /// Set by RegisterCommand. It is null when no DisplayEntity command is registered or that
        /// command isn't an IScratchPadCommand, and null turns off the remote shortcut in
        /// OnInputManagerPostProcessInput.
        /// </summary>
        private IScratchPadCommand m_displayEntityCommand;//!< The display entity command (for optimization purposes).
        /// <summary>
        /// Handlers used when the context's monitor isn't found in the datastore, and told when a
        /// monitor is selected. AddCommandHandler keeps this list free of duplicates.
        /// </summary>
        private readonly IList<ICommandManagerHandler> m_commandManagerHandlers = new List<ICommandManagerHandler>();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandManager"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public CommandManager(IWorkspace workspace)
            : base(workspace)
        {
            // The context subscribes to the workspace's Connected event, so it rebuilds its
            // monitor, tile and entity when the workspace connects.
            m_context = new CommandManagerContext(workspace);
        }


        #endregion        

        #region Event handlers

        /// <summary>
        /// Called when input manager post process input event fires.
        /// </summary>
        /// <param name="sender">The event's message sender.</param>
        /// <param name="e">The event data.</param>
        protected override void OnInputManagerPostProcessInput(Object sender, ProcessInputEventArgs e)
        {
            // Only in remote mode, a fresh key press that the DisplayEntity command accepts goes
            // straight to ProcessCommand and the base handling is skipped. Repeats, key releases
            // and non-key input fall through to the base.
            if (!m_context.IsLocal && m_displayEntityCommand != null)
            {
                var keyEventArgs = e.StagingItem.Input as KeyEventArgs;

                if (keyEventArgs != null)
                {
                    if (MustIgnoreKey(keyEventArgs))
                        return;

                    if (!keyEventArgs.IsRepeat && keyEventArgs.IsDown && m_displayEntityCommand.IsInputSupported(keyEventArgs))
                    {
                        ProcessCommand(m_displayEntityCommand, keyEventArgs, false);
                        return;
                    }               
                }
            }

            base.OnInputManagerPostProcessInput(sender, e);
        }

        /// <summary>
        /// Handles the ScratchPadChanged event.
        /// </summary>
        protected override void OnScratchPadChanged()
        {
            base.OnScratchPadChanged();
            // Mirrors the scratch pad into the context after the base has updated it, so observers
            // of the context see the current typed number.
            m_context.ScratchPad = ScratchPad;
        }

        #endregion

        /// <summary>
        /// Called when the workspace is initialized.
        /// </summary>
        protected override void OnWorkspaceInitialized()
        {
        }

        public void AddCommandHandler(ICommandManagerHandler handler)
        {
            // Adding the same handler twice has no effect.
            if (!m_commandManagerHandlers.Contains(handler))
                m_commandManagerHandlers.Add(handler);
        }


        public void DispatchCommand(Guid commandId, Object param)
        {
            // When remote, an unknown command does nothing at all; a local-only command is run
            // locally.
            if (m_context.IsLocal == false)
            {
                IWorkspaceCommand command;
                if (!Commands.TryGetValue(commandId, out command) || command == null)
                    return;
                
                if (command.IsLocalOnly == false)
                {
                    if (command.Id == WorkspaceCommands.SelectTile && ScratchPad > 64)
                    {
                        // If we're trying to select a tile while a pending monitor has been entered we're just going to locally select the monitor instead
                        // of selecting a tile in a remote monitor.
                        ExecuteCommand(commandId, param);
                        return;
                    }

                    // The input event is null here, and IsTransitionDown returns false for null. A
                    // command sent through DispatchCommand therefore always reaches the remote
                    // monitor with IsTransitionDown false.
                    var args = new ExecuteCommandEventArgs(param, null);

                    SendRemoteCommand(command, args);

                    return;
                }

                ExecuteCommand(commandId, param);
            }
            else
            {
                ExecuteCommand(commandId, param);
            }
        }

        /// <summary>
        /// Find and register command with command context when needed without disabling base's functionality
        /// </summary>
        /// <param name="command">The command.</param>
        public override void RegisterCommand(IWorkspaceCommand command)
        {
            // The cast yields null for a DisplayEntity command that isn't an IScratchPadCommand. A
            // later registration with this id replaces the cached one.
            if (command.Id == WorkspaceCommands.DisplayEntity)
                m_displayEntityCommand = command as IScratchPadCommand;

            base.RegisterCommand(command);
        }

        public void RemoveCommandHandler(ICommandManagerHandler handler)
        {
            if (m_commandManagerHandlers.Contains(handler))
                m_commandManagerHandlers.Remove(handler);
        }

        protected override ICommandThunk ExtractCommandThunk(IWorkspaceCommand command, ICommandContext context)
        {
            // The context's scope, when it has one, overrides the command's own scope. None
            // returns null, and so does any scope not matched below.
            CommandScope scope = command.Scope;

            if (context != null)
            {
                if (context.Scope.HasValue)
                    scope = context.Scope.Value;
            }

            if (scope != CommandScope.None)
            {

                if (scope == CommandScope.Workspace)
                    return Workspace;

                // A target monitor or page named by the context wins over the workspace's active
                // monitor and that monitor's active page.
                var activeMonitor = context?.TargetMonitor as IMonitor ?? Workspace.ActiveMonitor as IMonitor;
                if (activeMonitor != null)
                {

                    if (scope == CommandScope.Monitor)
                        return activeMonitor;

                    
                    if (scope == CommandScope.View && activeMonitor.CurrentPopupContent != null)
                        return activeMonitor.CurrentPopupContent;

                    IPage page = context?.TargetPage ?? activeMonitor.ActivePage;
                    if (page != null)
                    {
                        // A page hosting tile layouts is replaced by its displayed layout, so Page
                        // scope returns the layout, not the host.
                        if (page is ITileLayoutHost)
                            page = ((ITileLayoutHost)page).DisplayedLayout;

                        if (scope == CommandScope.Page)
                            return page;

                        var tiles = page as ITileLayout;
                        if (tiles != null)
                        {
                            // Selected Content
                            ITileContentGroup tileContent = tiles.RetrieveActiveContent();
                            if (tileContent != null)
                            {
                                var tileContentPlugIn = tileContent.Current as ITilePluginContent;
                                // A plug-in that overrides commands takes them for Content and
                                // View scope alike, and for any other scope that reaches this
                                // point.
                                if (tileContentPlugIn != null && tileContentPlugIn.OverrideCommands)
                                    return tileContentPlugIn;

                                if (scope == CommandScope.Content)
                                    return tileContent;

                                // View scope prefers the group's override content over its current
                                // content. A View scope with an open popup has already returned
                                // the popup.
                                if (scope == CommandScope.View)
                                    return tileContent.CurrentOverride ?? tileContent.Current;
                            }
                        }
                    }
                }
            }

            return null;
        }

        protected override void ProcessInput(InputEventArgs args, Boolean isRepeatedKey)
        {
            // Input that FindCommand doesn't map to a command is ignored.
            var command = FindCommand(args);
            if (command != null)
                ProcessCommand(command, args, isRepeatedKey);
        }

        protected override void ProcessInputFromInputManager(InputEventArgs args)
        {
            IWorkspaceCommand command = FindCommand(args);
            if (command == null)
                return;

            // The parameter defaults to the scratch pad. A CCTV keyboard event supplies its own
            // argument for scratch-pad commands, and a joystick event supplies its speed.
            var parameter = ScratchPad;

            if (command is IScratchPadCommand && args is CctvKeyboardEventArgs)
            {
                parameter = ((CctvKeyboardEventArgs)args).Argument;
            }
            else if (args is JoystickEventArgs)
            {
                parameter = ((JoystickEventArgs)args).Speed;
            }

            // The context is updated before the IsLocal test because a SelectTile parameter above
            // 64 sets the context's Monitor, which recomputes IsLocal. For example, selecting
            // monitor 70 when no monitor of this workspace has that logical id sets IsLocal false,
            // so this same SelectTile is sent remotely unless it is local-only.
            UpdateContext(command, parameter);

            if (m_context.IsLocal == false)
            {
                if (command.IsLocalOnly == false)
                {
                    var cmdArgs = new ExecuteCommandEventArgs(parameter, args);

                    SendRemoteCommand(command, cmdArgs);
                    return;
                }

                base.ProcessInputFromInputManager(args);
            }
            else
            {
                base.ProcessInputFromInputManager(args);
            }
        }

        /// <summary>
        /// Shared by keyboard input and the DisplayEntity shortcut. In remote mode it clears the
        /// scratch pad afterwards, whether the command ran locally or was sent.
        /// </summary>
        private void ProcessCommand(IWorkspaceCommand command, InputEventArgs args, Boolean isRepeatedKey)
        {
            UpdateContext(command, ScratchPad);

            if (m_context.IsLocal == false)
            {
                if (command.IsLocalOnly)
                {
                    m_logger.TraceDebug($"Cannot process \"{command.Name} {ScratchPad}\" remotely. Process it locally.");
                    base.ProcessInput(args, isRepeatedKey);
                }
                else
                {
                    // Repeated keys aren't sent again, but they are still marked handled below.
                    if (!isRepeatedKey)
                    {
                        var workspace = Workspace as IWorkspace;
                        // Without the RemoteSecurityDeskTask privilege the context switches back
                        // to local. Setting IsLocal to true makes the context rebuild itself from
                        // the active monitor.
                        if (workspace != null && workspace.Privileges.HasPrivilege(Privilege.RemoteSecurityDeskTask))
                        {
                            var cmdArgs = new ExecuteCommandEventArgs(ScratchPad, args);
                            SendRemoteCommand(command, cmdArgs);
                        }
                        else
                        {
                            // Don't try to send any remote commands to avoid endless popup messages.
                            m_context.IsLocal = true;
                        }
                    }

                    args.Handled = true;
                }

                // Cleared in both remote branches, so the next typed number starts from an empty
                // scratch pad.
                ClearScratchPad();
            }
            else
            {
                base.ProcessInput(args, isRepeatedKey);
            }
        }


        public override void Initialize()
        {
            base.Initialize();

            // Proxy stays null until this runs. SendRemoteCommand and the entity lookups in
            // UpdateContext depend on it, so Initialize must come first.
            Proxy = ((IWorkspace)Workspace).Proxy;
        }

        /// <summary>
        /// Sends the remote command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="args">The arguments.</param>
        /// <remarks>
        /// Based on the action framework
        /// </remarks>
        private void SendRemoteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            // m_context.Monitor holds a logical id, and the monitor entity is looked up by that id
            // as a Monitor type.
            IBOMonitor monitor = Proxy.EntityManager.GetEntity<IBOMonitor>(m_context.Monitor, EntityType.Monitor, true);
            if (monitor != null)
            {
                IActionService actionService = Workspace.Services.Get<IActionService>();
                // If no action service is registered, the command is dropped without a log entry.
                if (actionService != null)
                {
                    // Validate if we are allowed to send remote commands
                    //
                    if (!ActionsHelper.HasRemoteAccess(Proxy, 
                        Proxy.CurrentUserGuid, 
                        new Guid[] { monitor.Owners.MasterApplication }))
                    {
                        m_logger.TraceDebug($"SendRemoteCommand >> \"{command.Name} {args.Parameter}\" canceled on monitor {monitor.LogicalID} due to invalid access rights.");
                        return;
                    }

                    // The action is addressed to the monitor entity and carries the command id,
                    // the parameter and the key-down flag.
                    var action = new ExecuteWorkspaceCommandAction { Recipient = monitor.EntityGuid };
                    action.WorkspaceCommandId = command.Id;
                    action.Parameter = args.Parameter;
                    action.IsTransitionDown = args.InputEvent.IsTransitionDown();

                    actionService.LaunchAction(action);

                    m_logger.TraceDebug($"SendRemoteCommand >> \"{command.Name} {args.Parameter}\" fired on monitor {monitor.LogicalID}.");

                }
            }
            else
            {
                // When the datastore has no such monitor, every handler that accepts the monitor
                // id executes the command, not just the first one. A handler's message is logged
                // only when it returns one.
                Boolean hasExecuteCommand = false;

                foreach (var handler in m_commandManagerHandlers)
                {
                    if (handler.CanExecuteRemoteCommand(m_context.Monitor))
                    {
                        string msg;
                        handler.ExecuteRemoteCommand(m_context.Monitor, command, args, out msg);
                        if (!String.IsNullOrEmpty(msg))
                        {
                            m_logger.TraceDebug(msg);
                        }
                        hasExecuteCommand = true;
                    }
                }

                if (!hasExecuteCommand)
                {
                    m_logger.TraceDebug($"SendRemoteCommand >> Cannot process \"{command.Name} {args.Parameter}\"; Monitor {m_context.Monitor} does not exist.");
                }
            }
        }

        /// <summary>
        /// Updates the command context.
        /// </summary>
        /// <param name="command">The command being processed.</param>
        /// <param name="parameter">The processed command parameter.</param>
        private void UpdateContext(IWorkspaceCommand command, Int32 parameter)
        {
            // SelectTile's parameter means two things: above 64 it is a monitor logical id,
            // otherwise it is a tile index. For example, 70 selects monitor 70 and resets tile and
            // entity, while 5 sets Tile to 5 on the current monitor.
            if (command.Id == WorkspaceCommands.SelectTile)
            {
                // SelectTile is the one and only global command as far as the context is concerned
                //
                if (parameter > 64) //Testing ONLY against param, since the scratchpad is empty at this point
                {
                    // The tile selected on the locally active monitor is deselected before the
                    // context moves to another monitor.
                    var layoutHost = Workspace.ActiveMonitor.ActivePage as ITileLayoutHost;
                    if (layoutHost != null)
                    {
                        ITileLayout tileLayout = layoutHost.DisplayedLayout;
                        if (tileLayout != null && tileLayout.SelectedState != null)
                        {
                            tileLayout.SelectedState.IsSelected = false;
                        }
                    }
                    
                    m_context.Monitor = parameter;                 
                    m_context.Tile = 0;
              
                    m_context.Entity = 0;
                    m_context.EntityType = EntityType.Unknown;
                    
                    // Handlers are told only after the monitor, tile and entity fields are all
                    // set, so each handler sees the finished context.
                    foreach (var handler in m_commandManagerHandlers)
                    {          
                        handler.UpdateCommandContext(m_context);
                    }
                }
                else
                {
                    m_context.Tile = parameter;
                    // Typing a tile reset the watched selection.
                    //
                    m_context.Entity = 0;
                    m_context.EntityType = EntityType.Unknown;
                }
            }
            else
            {
                // For DisplayEntity the entity type comes from the datastore lookup. An id with no
                // entity keeps the id but sets the type to Unknown.
                if (command.Id == WorkspaceCommands.DisplayEntity)
                {
                    m_context.Entity = parameter;

                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(parameter, true);
                    m_context.EntityType = entity?.Type?? EntityType.Unknown;
                }
                else
                {
                    // DisplaySequence looks up a sequence by id. Any command other than
                    // SelectTile, DisplayEntity and DisplaySequence leaves the context unchanged.
                    if (command.Id == WorkspaceCommands.DisplaySequence)
                    {
                        m_context.Entity = parameter;

                        IBOSequence entity = Proxy.EntityManager.GetEntity<IBOSequence>(parameter, EntityType.Sequence, true);
                        m_context.EntityType = entity != null ? EntityType.Sequence : EntityType.Unknown;
                    }
                }
            }
        }
    }
}
