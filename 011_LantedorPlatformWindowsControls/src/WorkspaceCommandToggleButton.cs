using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Security;
using System.Security.Permissions;
using Lantedor.Workspace.Commands;
using System.Windows.Data;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace;
using Lantedor.Synergis.Windows.Data.FeatureManager;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// A toggle button which executes a workspace command when clicked.
    /// </summary>
    public class WorkspaceCommandToggleButton : IconToggleButton, IDisposable
    {
        #region Dependency Properties

        /// <summary>
        /// Identifies the CommandDown dependency property. 
        /// </summary>
        public static readonly DependencyProperty CommandDownProperty = DependencyProperty.Register(
            "CommandDown",
            typeof(Guid),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(Guid.Empty, OnPropertyCommandChanged));

        /// <summary>
        /// Identifies the CommandUp dependency property. 
        /// </summary>
        public static readonly DependencyProperty CommandUpProperty = DependencyProperty.Register(
            "CommandUp",
            typeof(Guid),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(Guid.Empty, OnPropertyCommandChanged));

        /// <summary>
        /// Identifies the Context dependency property. 
        /// </summary>
        public static readonly DependencyProperty ContextProperty = DependencyProperty.Register(
            "Context",
            typeof(object),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(null, OnPropertyContextChanged));

        /// <summary>
        /// Identifies the Parameter dependency property.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register(
            "Parameter",
            typeof(object),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(null, OnPropertyParameterChanged));

        /// <summary>
        /// Identifies the TargetMonitor dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetMonitorProperty = DependencyProperty.Register(
            "TargetMonitor",
            typeof(IMonitor),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(null, OnPropertyTargetMonitorChanged));

        /// <summary>
        /// Identifies the Thunk dependency property.
        /// </summary>
        public static readonly DependencyProperty ThunkProperty = DependencyProperty.Register(
            "Thunk",
            typeof(ICommandThunk),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(null, OnPropertyThunkChanged));

        /// <summary>
        /// Identifies the Workspace dependency property. 
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register(
            "Workspace",
            typeof(IWorkspace),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(null, OnPropertyWorkspaceChanged));

        /// <summary>
        /// Gets the read-only InternalCommand property key.
        /// </summary>
        private static readonly DependencyPropertyKey InternalCommandPropertyKey = DependencyProperty.RegisterReadOnly(
            "InternalCommand",
            typeof(IWorkspaceCommand),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(null, OnPropertyInternalCommandChanged));

        #endregion
        #region Enhanced Command Properties

        /// <summary>
        /// Identifies the EnhancedDownCommand dependency property.
        /// </summary>
        public static readonly DependencyProperty EnhancedDownCommandProperty = DependencyProperty.Register(
            "EnhancedDownCommand",
            typeof(Guid),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(Guid.Empty, OnPropertyCommandChanged));

        /// <summary>
        /// Identifies the EnhancedUpCommand dependency property.
        /// </summary>
        public static readonly DependencyProperty EnhancedUpCommandProperty = DependencyProperty.Register(
            "EnhancedUpCommand",
            typeof(Guid),
            typeof(WorkspaceCommandToggleButton),
            new PropertyMetadata(Guid.Empty, OnPropertyCommandChanged));

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the id of the command to execute on mouse down.
        /// The id of the command to run when the button is pressed.
        /// </summary>
        public Guid CommandDown
        {
            get
            {
                return (Guid)GetValue(CommandDownProperty);
            }
            set
            {
                SetValue(CommandDownProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the id of the command to execute on mouse up.
        /// The id of the command to run when the button is released.
        /// </summary>
        public Guid CommandUp
        {
            get
            {
                return (Guid)GetValue(CommandUpProperty);
            }
            set
            {
                this.SetValue(CommandUpProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the context in which the command should be evaluated.
        /// </summary>
        public object Context
        {
            get
            {
                return GetValue(ContextProperty);
            }
            set
            {
                this.SetValue(ContextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parameter to pass on to the command.
        /// </summary>
        public object Parameter
        {
            get
            {
                return GetValue(ParameterProperty);
            }
            set
            {
                this.SetValue(ParameterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the scope with which to execute the command.
        /// </summary>
        public CommandScope? Scope { get; set; }

        /// <summary>
        /// Gets or sets the target monitor of the occurring command.
        /// </summary>
        /// <remarks>This is used when the command is a share command.</remarks>
        public IMonitor TargetMonitor
        {
            get
            {
                return (IMonitor)this.GetValue(TargetMonitorProperty);
            }
            set
            {
                this.SetValue(TargetMonitorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the command thunk associated with the command.
        /// </summary>
        /// <value>If specified, every command evaluation is forwarded to the thunk. Default is null.</value>
        public ICommandThunk Thunk
        {
            get
            {
                return (ICommandThunk)this.GetValue(ThunkProperty);
            }
            set
            {
                this.SetValue(ThunkProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the workspace associated with the button.
        /// </summary>
        public IWorkspace Workspace
        {
            get
            {
                return (IWorkspace)this.GetValue(WorkspaceProperty);
            }
            set
            {
                this.SetValue(WorkspaceProperty, value);
            }
        }


        /// <summary>
        /// Gets whether the thunk is set programmatically or not.
        /// </summary>
        protected bool HasThunk
        {
            get
            {
                if (this.Thunk != null)
                    return true;

                if (this.GetBindingExpression(ThunkProperty) != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Gets the icon overridden by the command.
        /// </summary>
        protected ImageSource m_iconOverride;

        /// <summary>
        /// Gets the underlying command which should be targeted by the button interface.
        /// </summary>
        protected IWorkspaceCommand InternalCommand
        {
            get
            {
                return (IWorkspaceCommand)GetValue(InternalCommandPropertyKey.DependencyProperty);
            }
            set
            {
                SetValue(InternalCommandPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the text overridden by the command.
        /// </summary>
        protected string m_textOverride;

        /// <summary>
        /// Indicates whether the button has been initialized with a workspace.
        /// </summary>
        private bool m_isInitialized;

        #endregion
        #region Enhanced Command Properties

        /// <summary>
        /// Gets or sets the id of the command to execute on mouse down with an enhanced gesture, eg : shift.
        /// The id of the command to run when the button is pressed with the enhanced gesture.
        /// </summary>
        public Guid EnhancedDownCommand
        {
            get
            {
                return (Guid)GetValue(EnhancedDownCommandProperty);
            }
            set
            {
                SetValue(EnhancedDownCommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the id of the command to execute on mouse up with an enhanced gesture, eg : shift.
        /// The id of the command to run when the button is released with the enhanced gesture.
        /// </summary>
        public Guid EnhancedUpCommand
        {
            get
            {
                return (Guid)GetValue(EnhancedUpCommandProperty);
            }
            set
            {
                this.SetValue(EnhancedUpCommandProperty, value);
            }
        }


        #endregion

        /// <summary>
        /// Releases the resources associated with the object.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeCommandManager();
            UnsubscribeWorkspace();
            UnsubscribeCommand(InternalCommand);
        }

        #region Dependency Properties Callbacks

        /// <summary>
        /// Occurs when CommandDown, CommandUp, EnhancedDownCommand, EnhancedUpCommand property is changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnPropertyCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
                control.OnCommandChanged();
        }

        /// <summary>
        /// Occurs when the Context property is changed.
        /// </summary>
        private static void OnPropertyContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
                control.OnContextChanged();
        }

        /// <summary>
        /// Occurs when the InternalCommand property is changed.
        /// </summary>
        private static void OnPropertyInternalCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
            {
                control.UnsubscribeCommand(e.OldValue as IWorkspaceCommand);
                control.OnInternalCommandChanged();
                control.SubscribeCommand(e.NewValue as IWorkspaceCommand);
            }
        }

        /// <summary>
        /// Occurs when the Parameter property is changed.
        /// </summary>
        private static void OnPropertyParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
                control.OnParameterChanged();
        }

        /// <summary>
        /// Occurs when the TargetMonitor property is changed.
        /// </summary>
        private static void OnPropertyTargetMonitorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
                control.OnTargetMonitorChanged();
        }

        /// <summary>
        /// Occurs when the Thunk property is changed.
        /// </summary>
        private static void OnPropertyThunkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
                control.OnThunkChanged();
        }

        /// <summary>
        /// Occurs when the Workspace property is changed.
        /// </summary>
        private static void OnPropertyWorkspaceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as WorkspaceCommandToggleButton;
            if (control != null)
            {
                if (control.m_isInitialized)
                {
                    var oldWorkspace = e.OldValue as IWorkspace;
                    if (oldWorkspace != null && oldWorkspace.CommandManager != null)
                        oldWorkspace.CommandManager.CommandInvalidated -= control.OnCommandManagerCommandInvalidated;
                    control.SubscribeCommandManager();
                }
                control.OnWorkspaceChanged();
            }
        }

        #endregion
        #region Event Handling

        /// <summary>
        /// Called when the Command property changes.
        /// </summary>
        protected virtual void OnCommandChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when the Context property changes.
        /// </summary>
        protected virtual void OnContextChanged()
        {
            Update();
        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ButtonBase.KeyDown event occurs.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Handled)
                return;

            base.OnKeyDown(e);

            if (ClickMode != ClickMode.Hover)
            {
                if (e.Key == Key.Space)
                {
                    if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt &&
                        e.OriginalSource == this)
                    {
                        if (this.CommandDown != Guid.Empty)
                            ExecuteDownCommand();

                        e.Handled = true;
                    }
                }

                else if (e.Key == Key.Return)
                {
                    if ((bool)this.GetValue(KeyboardNavigation.AcceptsReturnProperty) &&
                        e.OriginalSource == this)
                    {
                        if (this.CommandDown != Guid.Empty)
                            ExecuteDownCommand();

                        else if (this.CommandUp != Guid.Empty)
                            ExecuteUpCommand();

                        e.Handled = true;
                    }
                }
            }

        }

        /// <summary>
        /// Called before the System.Windows.Controls.Primitives.ButtonBase.KeyUp event occurs.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.Handled)
                return;

            base.OnKeyUp(e);

            if (ClickMode != ClickMode.Hover && e.Key == Key.Space)
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt &&
                    e.OriginalSource == this)
                {
                    if (this.CommandUp != Guid.Empty)
                        ExecuteUpCommand();

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Called when a valid left button is clicked with a mouse.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            m_lastDownCommandId = null;

            if (e.Handled)
                return;

            base.OnMouseLeftButtonDown(e);
            if (EnhancedDownCommand != Guid.Empty && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    ExecuteEnhancedDownCommand();
                    m_lastDownCommandId = EnhancedDownCommand;
                    return;
                }
            }

            if (CommandDown != Guid.Empty)
            {
                ExecuteDownCommand();
                m_lastDownCommandId = CommandDown;
            }
        }

        /// <summary>
        /// Called when a valid left button is released with a mouse.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.Handled)
                return;

            base.OnMouseLeftButtonUp(e);

            if (ClickMode == ClickMode.Release && !IsMouseOver)
            {
                //Click mode is release and mouse is not over. Do nothing.
                return; 
            }

            var enhancedMode = (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) &&
                              (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));

            if (EnhancedUpCommand != Guid.Empty && 
                m_lastDownCommandId != CommandDown && 
                (enhancedMode || m_lastDownCommandId == EnhancedDownCommand))
            {
                ExecuteEnhancedUpCommand();
                return;
            }

            if (CommandUp != Guid.Empty && m_lastDownCommandId != EnhancedDownCommand)
            {
                ExecuteUpCommand();
            }
        }

        private Guid? m_lastDownCommandId;
        #endregion
        #region Commands Integration

        /// <summary>
        /// Called when the Parameter property changes.
        /// </summary>
        protected virtual void OnParameterChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when the TargetMonitor property changes.
        /// </summary>
        protected virtual void OnTargetMonitorChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when the Thunk property changes.
        /// </summary>
        protected virtual void OnThunkChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when the Workspace property changes.
        /// </summary>
        protected virtual void OnWorkspaceChanged()
        {
            if (Workspace != null)
                Initialize(Workspace);
        }

        /// <summary>
        /// Called when the InternalCommand property is changed.
        /// </summary>
        private void OnInternalCommandChanged()
        {
            UpdateVisibility();
        }

        /// <summary>
        /// Called when a command is modified.
        /// </summary>   
        private void OnCommandInputGesturesModified(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Called when a command is invalidated.
        /// </summary>
        private void OnCommandManagerCommandInvalidated(object sender, CommandInvalidatedEventArgs e)
        {
            if (e.Context == Context)
            {
                if (e.Command.Id == CommandDown)
                {
                    Update();
                }
                else if (e.Command.Id == CommandUp && CommandDown == Guid.Empty)
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// Called when the workspace has been initialized.
        /// </summary>
        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            Update();
            UpdateContent();
            UnsubscribeWorkspace();
        }

        /// <summary>
        /// Initializes the specified object.
        /// </summary>
        public virtual void Initialize(IWorkspace workspace)
        {
            if (m_isInitialized)
                return;

            if (workspace == null)
                throw new ArgumentNullException();

            if (Workspace == null || Workspace != workspace)
                Workspace = workspace;

            if (m_isInitialized)
                return;

            if (!workspace.IsInitialized)
                SubscribeWorkspace();

            SubscribeCommandManager();

            m_isInitialized = true;

            m_hasCustomContent = HasContent;

            Update();
            UpdateContent();
        }

        /// <summary>
        /// Initializes the specified object.
        /// </summary>
        /// <param name="workspace"> The workspace in which the command is being run. </param>
        /// <param name="commandDown"> CommandDown id. </param>
        /// <param name="commandUp"> CommandUp id. </param>
        /// <remarks> The previous comman down and up is overwritten. </remarks>
        public void Initialize(IWorkspace workspace, Guid commandDown, Guid commandUp)
        {
            CommandDown = commandDown;
            CommandUp = commandUp;
            Workspace = workspace;
        }

        /// <summary>
        /// Initializes the specified object.
        /// </summary>
        /// <param name="workspace"> The workspace in which the command is being run. </param>
        /// <param name="commandId"> A command id. </param>
        /// <remarks> The previous commandDown or commandUp is overwritten. </remarks>
        public void Initialize(IWorkspace workspace, Guid commandId)
        {
            if (ClickMode == ClickMode.Press)
                CommandDown = commandId;
            else
                CommandUp = commandId;
            Workspace = workspace;
        }

        /// <summary>
        /// Initializes the specified object.
        /// </summary>
        /// <param name="commandId"> CommandDown or CommandUp id depending on the ClickMode. </param>
        /// <param name="enhancedCommandId"> EnhancedDownCommand or EnhancedUpCommand id depending on the ClickMode. </param>
        /// <param name="workspace"> The workspace in which the command is being run. </param>
        /// <remarks> The previous commands and enhanced commands are overwritten. </remarks>
        public void Initialize(Guid commandId, Guid enhancedCommandId, IWorkspace workspace)
        {
            if (ClickMode == ClickMode.Press)
            {
                CommandDown = commandId;
                EnhancedDownCommand = enhancedCommandId;
            }
            else
            {
                CommandUp = commandId;
                EnhancedUpCommand = enhancedCommandId;
            }

            Workspace = workspace;
        }

        /// <summary>
        /// Initializes the specified object.
        /// </summary>
        /// <param name="commandDown"> CommandDown id. </param>
        /// <param name="commandUp"> CommandUp id. </param>
        /// <param name="enhancedDownCommandId"> The EnhancedDownCommand id when ClickMode is Release. </param>
        /// <param name="enhancedUpCommandId"> The EnhancedUpCommand id when ClickMode is Press. </param>
        /// <param name="workspace"> The workspace in which the command is being run. </param>
        /// <remarks> The previous commands and enhanced commands are overwritten. </remarks>
        public void Initialize(Guid commandDown, Guid commandUp, Guid enhancedDownCommandId, Guid enhancedUpCommandId, IWorkspace workspace)
        {
            CommandDown = commandDown;
            CommandUp = commandUp;
            EnhancedDownCommand = enhancedDownCommandId;
            EnhancedUpCommand = enhancedUpCommandId;
            Workspace = workspace;
        }

        /// <summary>
        /// Updates the visibility of this toolbar item.
        /// </summary>
        public void Invalidate()
        {
            Update();
        }

        #endregion
        #region Commands Operations

        /// <summary>
        /// Executes the down command.
        /// </summary>
        protected virtual void ExecuteDownCommand()
        {
            if (Workspace != null)
            {
                var context = new CommandContext(Parameter, Scope);
                context.TargetMonitor = TargetMonitor;

                if (HasThunk)
                {
                    Workspace.CommandManager.ExecuteCommand(CommandDown, context, Thunk);
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(CommandDown, context);
                }
            }
        }

        /// <summary>
        /// Executes the up command.
        /// </summary>
        protected virtual void ExecuteUpCommand()
        {
            if (Workspace != null)
            {
                var context = new CommandContext(Parameter, Scope);
                context.TargetMonitor = TargetMonitor;

                if (HasThunk)
                {
                    Workspace.CommandManager.ExecuteCommand(CommandUp, context, Thunk);
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(CommandUp, context);
                }
            }
        }

        /// <summary>
        /// Executes the enhanced down command.
        /// </summary>
        protected virtual void ExecuteEnhancedDownCommand()
        {
            if (Workspace != null)
            {
                var context = new CommandContext(Parameter, Scope);
                context.TargetMonitor = TargetMonitor;

                if (HasThunk)
                {
                    Workspace.CommandManager.ExecuteCommand(EnhancedDownCommand, context, Thunk);
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(EnhancedDownCommand, context);
                }
            }
        }

        /// <summary>
        /// Executes the enhanced up command.
        /// </summary>
        protected virtual void ExecuteEnhancedUpCommand()
        {
            if (Workspace != null)
            {
                var context = new CommandContext(Parameter, Scope);
                context.TargetMonitor = TargetMonitor;

                if (HasThunk)
                {
                    Workspace.CommandManager.ExecuteCommand(EnhancedUpCommand, context, Thunk);
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(EnhancedUpCommand, context);
                }
            }
        }

        /// <summary>
        /// Updates the state of the button.
        /// </summary>
        protected virtual void Update()
        {
            IWorkspaceCommand command = null;
            m_iconOverride = null;
            m_textOverride = null;

            bool isEnabled = false;

            if (Workspace != null)
            {
                var cmdId = CommandDown;
                if (cmdId == Guid.Empty)
                    cmdId = CommandUp;

                command = Workspace.CommandManager[cmdId];
                if (command != null)
                {
                    EvaluateCommandEventArgs result;
                    if (HasThunk)
                    {
                        result = Workspace.CommandManager.EvaluateCommand(cmdId, Parameter, Thunk);
                    }
                    else
                    {
                        var context = new CommandContext(Parameter, Scope);
                        context.TargetMonitor = TargetMonitor;
                        result = Workspace.CommandManager.EvaluateCommand(cmdId, context);
                    }
                    isEnabled = result.CanExecute;

                    if (result.OverridenIcon != null)
                    {
                        m_iconOverride = result.OverridenIcon;
                    }

                    if (result.OverridenName != null)
                    {
                        m_textOverride = result.OverridenName;

                        if (ToolTip != null)
                        {
                            ToolTip = result.OverridenName;
                        }
                    }
                }
                else
                {
                    UpdateVisibility();
                }
            }

            InternalCommand = command;
            IsEnabled = isEnabled;
        }

        /// <summary>
        /// Updates the visibility.
        /// </summary>
        protected void UpdateVisibility()
        {
            if (InternalCommand == null)
            {
                SetCurrentValue(UIElement.VisibilityProperty, Visibility.Collapsed);
                return;
            }

            bool applied = false;

            var bindingExpression = BindingOperations.GetBindingExpression(this, UIElement.VisibilityProperty);
            if (bindingExpression != null)
            {
                applied = true;
                bindingExpression.UpdateTarget();
            }

            if (!applied)
            {
                var multi = BindingOperations.GetMultiBindingExpression(this, UIElement.VisibilityProperty);
                if (multi != null)
                {
                    applied = true;
                    multi.UpdateTarget();
                }
            }

            if (!applied)
            {
                var priorityExp = BindingOperations.GetPriorityBindingExpression(this, UIElement.VisibilityProperty);
                if (priorityExp != null)
                {
                    applied = true;
                    priorityExp.UpdateTarget();
                }
            }

            if (!applied)
            {
                Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the command associated with this button.
        /// </summary>
        /// <returns> The command associated with this button or null if none has been found. </returns>
        /// <remarks> A button may have two distinct associated command : CommandDown and CommandUp. </remarks> 
        private IWorkspaceCommand GetCommand()
        {
            var cmdId = Workspace.CommandManager[CommandDown];

            if (cmdId == null)
                cmdId = Workspace.CommandManager[CommandUp];

            return cmdId;
        }

        /// <summary>
        /// Subscribes to specified command.
        /// </summary>
        /// <param name="command"> Command to subscribe to. </param>
        private void SubscribeCommand(IWorkspaceCommand command)
        {
            if (command != null)
                command.InputGesturesModified += OnCommandInputGesturesModified;
        }

        /// <summary>
        /// Subscribes to command manager events.
        /// </summary>
        private void SubscribeCommandManager()
        {
            if (Workspace != null && Workspace.CommandManager != null)
                Workspace.CommandManager.CommandInvalidated += OnCommandManagerCommandInvalidated;
        }

        /// <summary>
        /// Subscribes to workspace events.
        /// </summary>
        private void SubscribeWorkspace()
        {
            if (Workspace != null)
                Workspace.Initialized += OnWorkspaceInitialized;
        }

        /// <summary>
        /// Unsubscribes to specified command.
        /// </summary>
        /// <param name="command"> Command to unsubscribe to. </param>
        private void UnsubscribeCommand(IWorkspaceCommand command)
        {
            if (command != null)
                command.InputGesturesModified -= OnCommandInputGesturesModified;
        }

        /// <summary>
        /// Unsubscribes to command manager events.
        /// </summary>
        private void UnsubscribeCommandManager()
        {
            if (Workspace != null && Workspace.CommandManager != null)
                Workspace.CommandManager.CommandInvalidated -= OnCommandManagerCommandInvalidated;
        }

        /// <summary>
        /// Unsubscribes to workspace events.
        /// </summary>
        private void UnsubscribeWorkspace()
        {
            if (Workspace != null)
                Workspace.Initialized -= OnWorkspaceInitialized;
        }

        /// <summary>
        /// Updates the interface of this button according to its underlying command.
        /// </summary>
        private void UpdateContent()
        {
            if (m_hasCustomContent)
                return;
            IWorkspaceCommand command = GetCommand();

            if (command == null)
                return;

            if (FeatureAvailabilityManager.IsSecurityCenterCompact && command.ShapeGeometry != null)
                IconGeometry = command.ShapeGeometry;
            else if (m_iconOverride != null)
                IconSource = m_iconOverride;
            else
                IconSource = command.Icon;

            if (m_textOverride != null)
                Text = m_textOverride;
            else
                Text = command.Name;

            ToolTip = Text;
        }
        #endregion
    }
}
