using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Monitors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.Platform.Windows.Controls;

/// <summary>
/// Represent a button linked to a SecurityCenter command, based on the IconButton class. When pressed, it will trigger a WorkspaceCommand or a multitude of them depending on the input.
/// </summary>
public class WorkspaceCommandButton : IconButton, IDisposable
{
    #region Dependency properties.

    /// <summary>
    /// Gets or sets the unique id of a command that will be executed when the user presses left mouse button.
    /// </summary>
    public System.Guid CommandDown
    {
        get
        {
            return (System.Guid)this.GetValue(WorkspaceCommandButton.CommandDownProperty);
        }
        set
        {
            this.SetValue(WorkspaceCommandButton.CommandDownProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets the unique id of a command that will be executed when the user releases left mouse button.
    /// </summary>
    public System.Guid CommandUp
    {
        get
        {
            return (System.Guid)this.GetValue(WorkspaceCommandButton.CommandUpProperty);
        }
        set
        {
            this.SetValue(WorkspaceCommandButton.CommandUpProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets the context of the executed command.
    /// </summary>
    public object Context
    {
        get
        {
            return this.GetValue(WorkspaceCommandButton.ContextProperty);
        }
        set
        {
            this.SetValue(WorkspaceCommandButton.ContextProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets a custom parameter object passed by the invoker to the command's implementation.
    /// </summary>
    public object Parameter
    {
        get
        {
            return this.GetValue(WorkspaceCommandButton.ParameterProperty);
        }
        set
        {
            this.SetValue(WorkspaceCommandButton.ParameterProperty, value);
        }
    }

    public CommandScope? Scope { get; set; }

    /// <summary>
    /// Gets or sets the target monitor to which the command needs to change.
    /// </summary>
    /// <value>The target monitor to which the command needs to change.</value>
    public IMonitor TargetMonitor
    {
        get { return (IMonitor)this.GetValue(WorkspaceCommandButton.TargetMonitorProperty); }
        set { this.SetValue(WorkspaceCommandButton.TargetMonitorProperty, value); }
    }

    /// <summary>
    /// Gets or sets the thunk.
    /// </summary>
    public ICommandThunk Thunk
    {
        get
        {
            return (ICommandThunk)this.GetValue(WorkspaceCommandButton.ThunkProperty);
        }
        set
        {
            this.SetValue(WorkspaceCommandButton.ThunkProperty, value);
        }
    }

    /// <summary>
    /// Gets or sets the workspace.
    /// </summary>
    public IWorkspace Workspace
    {
        get
        {
            return (IWorkspace)this.GetValue(WorkspaceCommandButton.WorkspaceProperty);
        }
        set
        {
            this.SetValue(WorkspaceCommandButton.WorkspaceProperty, value);
        }
    }

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.CommandDown"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CommandDownProperty = DependencyProperty.Register("CommandDown", typeof(System.Guid), typeof(WorkspaceCommandButton), new PropertyMetadata(System.Guid.Empty, OnPropertyCommandChanged));

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.CommandUp"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CommandUpProperty = DependencyProperty.Register("CommandUp", typeof(System.Guid), typeof(WorkspaceCommandButton), new PropertyMetadata(System.Guid.Empty, OnPropertyCommandChanged));

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.Context"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(WorkspaceCommandButton), new PropertyMetadata(null, OnPropertyContextChanged));

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.Parameter"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ParameterProperty = DependencyProperty.Register("Parameter", typeof(object), typeof(WorkspaceCommandButton), new PropertyMetadata(null, OnPropertyParameterChanged));

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.TargetMonitor"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TargetMonitorProperty = DependencyProperty.Register(nameof(TargetMonitor), typeof(IMonitor), typeof(WorkspaceCommandButton), new PropertyMetadata(null, OnPropertyTargetMonitorChanged));

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.Thunk"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ThunkProperty = DependencyProperty.Register("Thunk", typeof(ICommandThunk), typeof(WorkspaceCommandButton), new PropertyMetadata(null, OnPropertyThunkChanged));

    /// <summary>
    /// Identifies the <see cref="WorkspaceCommandButton.Workspace"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty WorkspaceProperty = DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(WorkspaceCommandButton), new PropertyMetadata(null, OnPropertyWorkspaceChanged));
    
    /// <summary>
    /// Gets a value indicating whether a thunk is set or bound.
    /// </summary>
    protected bool HasThunk
    {
        get
        {
            // Do we have a locally instanciated thunk (this has the highest priority over a binding expression)
            if (Thunk != null)
                return true;

            // Do we also have a bound thunk?
            var binding = GetBindingExpression(ThunkProperty);
            if (binding != null)
                return true;

            // No thunk?
            return false;
        }
    }

    ///<summary>
    ///
    ///The internal command member.
    ///
    ///            
    ///</summary>
    protected IWorkspaceCommand InternalCommand
    {
        get { return (IWorkspaceCommand)GetValue(InternalCommandPropertyKey.DependencyProperty); }
        set { SetValue(InternalCommandPropertyKey, value); }
    }

    private static readonly DependencyPropertyKey InternalCommandPropertyKey = DependencyProperty.RegisterReadOnly(nameof(InternalCommand), typeof(IWorkspaceCommand), typeof(WorkspaceCommandButton), new PropertyMetadata(null, OnPropertyInternalCommandChanged));
    #endregion

    public WorkspaceCommandButton()
    {
        this.HideLabel = true;
    }

    #region Static Constructor
    static WorkspaceCommandButton()
    {
        try
        {
            // <copypasted from https://stackoverflow.com/questions/2252262/is-there-a-default-wpf-control-style> 
            // no need knowing the type
            Style defaultStyle = Application.Current.Resources[typeof(Button)] as Style;
            if (defaultStyle != null)
            {
                Style derivedStyle = new Style(typeof(WorkspaceCommandButton), defaultStyle);
                // define new styles
                Application.Current.Resources.Add(typeof(WorkspaceCommandButton), derivedStyle);
            }
        }
        catch
        {
        }
    }
    #endregion

    #region IDisposable members

    /// <summary>
    /// Unregister from the command manager's invalidation notifications.
    /// </summary>
    public void Dispose()
    {
        UnsubscribeCommandManager();
        UnsubscribeCommand(InternalCommand);
        UnsubscribeWorkspace();
    }

    #endregion

    #region Dependency properties callbacks.
    private static void OnPropertyCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var instance = sender as WorkspaceCommandButton;

        if (instance != null)
            instance.OnCommandChanged();
    }

    private static void OnPropertyContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var instance = sender as WorkspaceCommandButton;

        if (instance != null)
            instance.OnContextChanged();
    }

    private static void OnPropertyInternalCommandChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var button = sender as WorkspaceCommandButton;

        if (button != null)
        {
            button.UnsubscribeCommand(e.OldValue as IWorkspaceCommand);
            button.OnInternalCommandChanged();
            button.SubscribeCommand(e.NewValue as IWorkspaceCommand);
        }
    }

    private static void OnPropertyParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var instance = sender as WorkspaceCommandButton;

        if (instance != null)
            instance.OnParameterChanged();
    }

    private static void OnPropertyTargetMonitorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var instance = sender as WorkspaceCommandButton;

        if (instance != null)
            instance.OnTargetMonitorChanged();
    }

    private static void OnPropertyThunkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var instance = sender as WorkspaceCommandButton;

        if (instance != null)
            instance.OnThunkChanged();
    }

    private static void OnPropertyWorkspaceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        var instance = sender as WorkspaceCommandButton;

        if (instance != null)
        {
            instance.MoveWorkspaceSubscriptions(e.OldValue as IWorkspace);
            instance.OnWorkspaceChanged();
        }
    }
    #endregion

    #region Property changed callbacks.

    ///<summary>
    ///
    ///Called when the command id local property changes.
    ///
    ///            
    ///</summary>
    protected virtual void OnCommandChanged()
    {
        Update();
    }

    ///<summary>
    ///
    ///Called when the Context property changes.
    ///
    ///            
    ///</summary>
    protected virtual void OnContextChanged()
    {
        Update();
    }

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

    ///<summary>
    ///
    ///Called when the Thunk property changes.
    ///
    ///            
    ///</summary>
    protected virtual void OnThunkChanged()
    {
        Update();
    }

    ///<summary>
    ///
    ///Called when the Workspace property changes.
    ///
    ///            
    ///</summary>
    protected virtual void OnWorkspaceChanged()
    {
        if (Workspace != null)
            this.Initialize(Workspace);
    }

    #endregion

    #region Event Handlers.

    private void OnCommandInputGesturesModified(object? sender, EventArgs e)
    {
    }

    private void OnCommandManagerCommandInvalidated(object? sender, CommandInvalidatedEventArgs e)
    {
        if (e.Context == this.Context)
        {
            if (e.Command.Id == this.CommandDown || (e.Command.Id == this.CommandUp && this.CommandDown == System.Guid.Empty))
            {
                this.Update();
            }
        }
    }

    ///<summary>
    ///
    ///Called when the internal command value changes.
    ///
    ///            
    ///</summary>
    private void OnInternalCommandChanged()
    {
        UpdateVisibility();
    }

    /// <summary>
    /// Called when our workspace has been initialized but onyl if the workspace was not initialized..
    /// </summary>
    private void OnWorkspaceInitialized(object? sender, InitializedEventArgs e)
    {
        this.UpdateContent();
        this.Update();
        UnsubscribeWorkspace();
    }

    #endregion

    #region Event handling overrides.

    /// <summary>
    /// Raises the System.Windows.UIElement.KeyDown and System.Windows.UIElement.PreviewKeyDown
    /// routed event.
    /// </summary>
    /// <param name="e">The data for the event.</param>
    protected override void OnKeyDown(KeyEventArgs e)
    {
        if (e.Handled)
            return;

        base.OnKeyDown(e);

        // To execute the CommandDown, press key Space.
        if (ClickMode != ClickMode.Hover)
        {
            if (e.Key == Key.Space)
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt)
                {
                    if (e.OriginalSource == this)
                    {
                        if (CommandDown != System.Guid.Empty)
                        {
                            ExecuteDownCommand();
                        }

                        e.Handled = true;
                        return;
                    }
                }
            }

            // To execute CommandDown or natural execute CommandUp, press key Enter.
            else if (e.Key == Key.Return)
            {
                if ((bool)GetValue(KeyboardNavigation.AcceptsReturnProperty))
                {
                    if (e.OriginalSource == this)
                    {
                        if (CommandDown != System.Guid.Empty)
                        {
                            ExecuteDownCommand();
                        }
                        else if (CommandUp != System.Guid.Empty)
                        {
                            ExecuteUpCommand();
                        }

                        e.Handled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the System.Windows.UIElement.KeyUp and System.Windows.UIElement.PreviewKeyUp
    /// routed event.
    /// </summary>
    /// <param name="e">The data for the event.</param>
    protected override void OnKeyUp(KeyEventArgs e)
    {
        if (e.Handled)
            return;

        base.OnKeyUp(e);

        // To execute the CommandUp, press key Space.
        if (ClickMode != ClickMode.Hover)
        {
            if (e.Key == Key.Space)
            {
                if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) != ModifierKeys.Alt)
                {
                    if (e.OriginalSource == this)
                    {
                        if (CommandUp != System.Guid.Empty)
                        {
                            ExecuteUpCommand();
                        }

                        e.Handled = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Invokes command when the button is pressed.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        this.m_lastDownCommandId = null;

        if (e.Handled)
            return;

        base.OnMouseLeftButtonDown(e);

        if (EnhancedDownCommand != System.Guid.Empty)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift))
                {
                    ExecuteEnhancedDownCommand();

                    this.m_lastDownCommandId = EnhancedDownCommand;
                    return;
                }
            }
        }

        if (CommandDown != System.Guid.Empty)
        {
            ExecuteDownCommand();

            this.m_lastDownCommandId = CommandDown;
        }
    }

    /// <summary>
    /// Invokes command when the button is released.
    /// </summary>
    /// <param name="e">The event arguments.</param>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
        if (e.Handled)
            return;

        base.OnMouseLeftButtonUp(e);

        if (ClickMode == ClickMode.Release && !IsMouseOver)
            return;

        bool isCtrlShiftDown = (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)) && (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift));

        if (EnhancedUpCommand != System.Guid.Empty)
        {
            //START 
            //Work around to avoid conflict between keydown and keyup triggering same command
            if (this.m_lastDownCommandId != this.CommandDown)
            {
                if (isCtrlShiftDown || this.m_lastDownCommandId == this.EnhancedDownCommand)
                {
                    ExecuteEnhancedUpCommand();
                    return;
                }
            }
            //END 
        }

        if (CommandUp != System.Guid.Empty)
        {
            //START 
            //Work around to avoid conflict between keydown and keyup triggering same command
            if (this.m_lastDownCommandId != this.EnhancedDownCommand)
            {
                ExecuteUpCommand();
            }
            //END 
        }
    }

    #endregion

    #region Protected Methods.

    /// <summary>
    /// Initializes the specified workspace.
    /// </summary>
    /// <param name="workspace">The workspace.</param>
    /// <exception cref="ArgumentNullException">If the workspace instance is null.</exception>
    public virtual void Initialize(IWorkspace workspace)
    {
        if (m_isInitialized) // To avoid reinitializing (on load) the button with the context again because it is overridable.
            return;

        if (workspace == null)
            throw new ArgumentNullException();

        if (this.Workspace == null || this.Workspace != workspace)
            this.Workspace = workspace;

        if (m_isInitialized)
            return;

        if (!workspace.IsInitialized)
            SubscribeWorkspace();

        this.SubscribeCommandManager();

        this.m_isInitialized = true;
        m_hasCustomContent = HasContent;
        UpdateContent();

        Update();
    }

    /// <summary>
    /// Initializes the specified workspace, down and up command.
    /// </summary>
    /// <param name="workspace">The workspace to use.</param>
    /// <param name="commandDown">The command to execute on press.</param>
    /// <param name="commandUp">The command to execute on release.</param>
    public void Initialize(IWorkspace workspace, System.Guid commandDown, System.Guid commandUp)
    {
        this.CommandDown = commandDown;
        this.CommandUp = commandUp;
        this.Workspace = workspace;
    }

    /// <summary>
    /// Initializes the specified workspace, command as down or up command and mode based on the click mode.
    /// </summary>
    /// <param name="workspace">The workspace to use.</param>
    /// <param name="commandId">the id of the command</param>
    public void Initialize(IWorkspace workspace, System.Guid commandId)
    {
        if (this.ClickMode == ClickMode.Press)
        {
            this.CommandDown = commandId;
        }
        else
        {
            this.CommandUp = commandId;
        }

        this.Workspace = workspace;
    }

    /// <summary>
    /// Initializes the specified command and enhanced command, mode and workspace.
    /// </summary>
    /// <param name="commandId"></param>
    /// <param name="enhancedCommandId"></param>
    /// <param name="workspace"></param>
    public void Initialize(System.Guid commandId, System.Guid enhancedCommandId, IWorkspace workspace)
    {
        if (this.ClickMode == ClickMode.Press)
        {
            this.CommandDown = commandId;
            this.EnhancedDownCommand = enhancedCommandId;
        }
        else
        {
            this.CommandUp = commandId;
            this.EnhancedUpCommand = enhancedCommandId;
        }

        this.Workspace = workspace;
    }

    /// <summary>
    /// Initializes the specified command down, command up and enhanced command down and up with a workspace.
    /// </summary>
    /// <param name="commandDown"></param>
    /// <param name="commandUp"></param>
    /// <param name="enhancedDownCommandId"></param>
    /// <param name="enhancedUpCommandId"></param>
    /// <param name="workspace"></param>
    public void Initialize(System.Guid commandDown, System.Guid commandUp, System.Guid enhancedDownCommandId, System.Guid enhancedUpCommandId, IWorkspace workspace)
    {
        this.CommandDown = commandDown;
        this.CommandUp = commandUp;
        this.EnhancedDownCommand = enhancedDownCommandId;
        this.EnhancedUpCommand = enhancedUpCommandId;
        this.Workspace = workspace;
    }

    /// <summary>
    /// Recompute the text, tooltip and enable state of the button for the current context and thunk.
    /// </summary>
    public void Invalidate()
    {
        Update();
    }

    ///<summary>
    ///
    ///Executes the down command.
    ///
    ///            
    ///</summary>
    protected virtual void ExecuteDownCommand()
    {
        if (Workspace == null)
            return;
        var context = new CommandContext(Parameter, Scope) { TargetMonitor = this.TargetMonitor };
        if (HasThunk)
            Workspace.CommandManager.ExecuteCommand(CommandDown, context, Thunk);
        else
            Workspace.CommandManager.ExecuteCommand(CommandDown, context);
    }
    ///<summary>
    ///
    ///Executes the up command.
    ///
    ///            
    ///</summary>
    protected virtual void ExecuteUpCommand()
    {
        if (Workspace == null)
            return;
        var context = new CommandContext(Parameter, Scope) { TargetMonitor = this.TargetMonitor };
        if (HasThunk)
            Workspace.CommandManager.ExecuteCommand(CommandUp, context, Thunk);
        else
            Workspace.CommandManager.ExecuteCommand(CommandUp, context);
    }

    /// <summary>
    /// Executes the enhanced down command
    /// </summary>
    protected virtual void ExecuteEnhancedDownCommand()
    {
        if (Workspace == null)
            return;
        var context = new CommandContext(Parameter, Scope) { TargetMonitor = this.TargetMonitor };
        if (HasThunk)
            Workspace.CommandManager.ExecuteCommand(EnhancedDownCommand, context, Thunk);
        else
            Workspace.CommandManager.ExecuteCommand(EnhancedDownCommand, context);
    }

    /// <summary>
    /// Executes the enhanced up command
    /// </summary>
    protected virtual void ExecuteEnhancedUpCommand()
    {
        if (Workspace == null)
            return;
        var context = new CommandContext(Parameter, Scope) { TargetMonitor = this.TargetMonitor };
        if (HasThunk)
            Workspace.CommandManager.ExecuteCommand(EnhancedUpCommand, context, Thunk);
        else
            Workspace.CommandManager.ExecuteCommand(EnhancedUpCommand, context);
    }

    /// <summary>
    /// Updates the current command using the current context, parameter and thunk.
    /// </summary>
    /// <remarks>
    /// This is the method that enables/disables the button, changes the icon, text and tooltip of the command.
    /// The state of the command can only be changed through this method.
    /// </remarks>
    protected virtual void Update()
    {
        IWorkspaceCommand? command = null;
        m_iconOverride = null;
        m_textOverride = null;

        var isEnabled = false;

        if (Workspace != null)
        {
            var commandId = CommandDown;

            if (commandId == System.Guid.Empty)
                commandId = CommandUp;

            command = Workspace.CommandManager[commandId];

            if (command != null)
            {
                EvaluateCommandEventArgs args;

                if (HasThunk)
                    args = Workspace.CommandManager.EvaluateCommand(commandId, Parameter, Thunk);
                else
                    args = Workspace.CommandManager.EvaluateCommand(commandId, new CommandContext(Parameter, Scope) { TargetMonitor = this.TargetMonitor });

                isEnabled = args.CanExecute;

                if (args.OverridenIcon != null)
                    m_iconOverride = args.OverridenIcon;

                if (args.OverridenName != null)
                {
                    m_textOverride = args.OverridenName;

                    if (ToolTip != null)
                        ToolTip = args.OverridenName;
                }


                if(!FeatureAvailabilityManager.IsSecurityCenterCompact)
                {
                    if (this.m_iconOverride != null)
                    {
                        this.IconSource = this.m_iconOverride;
                    }
                    else
                    {
                        this.IconSource = command.Icon;
                    }
                }


                if (this.m_textOverride != null)
                {
                    Text = m_textOverride;
                }
                else
                {
                    Text = command.Name;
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

    protected void UpdateVisibility()
    {
        if (InternalCommand == null)
        {
            SetCurrentValue(VisibilityProperty, Visibility.Collapsed);
        }
        else
        {
            var hasBinding = false;
            BindingExpression bindingExpression = null;

            bindingExpression = BindingOperations.GetBindingExpression(this, VisibilityProperty);

            if (bindingExpression != null)
            {
                hasBinding = true;
                bindingExpression.UpdateTarget();
            }

            if (!hasBinding)
            {
                MultiBindingExpression multiBindingExpression = null;

                multiBindingExpression = BindingOperations.GetMultiBindingExpression(this, VisibilityProperty);

                if (multiBindingExpression != null)
                {
                    hasBinding = true;
                    multiBindingExpression.UpdateTarget();
                }
            }

            if (!hasBinding)
            {
                PriorityBindingExpression priorityBindingExpression = null;

                priorityBindingExpression = BindingOperations.GetPriorityBindingExpression(this, VisibilityProperty);

                if (priorityBindingExpression != null)
                {
                    hasBinding = true;
                    priorityBindingExpression.UpdateTarget();
                }
            }

            if (!hasBinding)
            {
                this.Visibility = Visibility.Visible;
            }
        }
    }

    #endregion

    #region Private Utilities.

    private IWorkspaceCommand GetCommand()
    {
        var command = Workspace.CommandManager[CommandDown];

        if (command == null)
            command = Workspace.CommandManager[CommandUp];

        return command;
    }

    private void SubscribeCommand(IWorkspaceCommand command)
    {
        if (command != null)
            command.InputGesturesModified += OnCommandInputGesturesModified;
    }

    /// <summary>
    /// Registers the <see cref="CommandManager.CommandInvalidated" /> event of our workspace.
    /// </summary>
    private void SubscribeCommandManager()
    {
        if (Workspace != null && Workspace.CommandManager != null)
        {
            Workspace.CommandManager.CommandInvalidated += OnCommandManagerCommandInvalidated;
        }
    }

    /// <summary>
    /// Registers the <see cref="IWorkspace.Initialized" /> event of our workspace.
    /// </summary>
    private void SubscribeWorkspace()
    {
        if (Workspace != null)
        {
            Workspace.Initialized += OnWorkspaceInitialized;
        }
    }

    private void UnsubscribeCommand(IWorkspaceCommand command)
    {
        if (command != null)
            command.InputGesturesModified -= OnCommandInputGesturesModified;
    }

    /// <summary>
    /// Unregisters the <see cref="CommandManager.CommandInvalidated" /> event of our workspace.
    /// </summary>
    private void UnsubscribeCommandManager()
    {
        if (Workspace != null && Workspace.CommandManager != null)
            Workspace.CommandManager.CommandInvalidated -= OnCommandManagerCommandInvalidated;
    }

    private void UnsubscribeWorkspace()
    {
        if (Workspace != null)
            Workspace.Initialized -= OnWorkspaceInitialized;
    }

    private void MoveWorkspaceSubscriptions(IWorkspace oldWorkspace)
    {
        if (!m_isInitialized)
            return;

        if (oldWorkspace != null)
        {
            if (oldWorkspace.CommandManager != null)
                oldWorkspace.CommandManager.CommandInvalidated -= OnCommandManagerCommandInvalidated;
            oldWorkspace.Initialized -= OnWorkspaceInitialized;
        }

        SubscribeCommandManager();

        if (Workspace != null && !Workspace.IsInitialized)
            SubscribeWorkspace();

        Update();
    }

    private void UpdateContent()
    {
        if (m_hasCustomContent)
            return;

        var command = GetCommand();

        if (command == null)
            return;
        if (FeatureAvailabilityManager.IsSecurityCenterCompact && command.ShapeGeometry != null)
        {
            IconGeometry = command.ShapeGeometry;
        }
        else if (m_iconOverride != null)
        {
            IconSource = m_iconOverride;
        }
        else
        {
            IconSource = command.Icon;
        }

        if (m_textOverride != null)
        {
            Text = m_textOverride;
        }
        else
        {
            Text = command.Name;
        }

        ToolTip = Text;
    }

    #endregion

    #region Protected properties.

    /// <summary>
    /// The icon overriding the command's icon.
    /// </summary>
    protected ImageSource m_iconOverride;

    /// <summary>
    /// The text overriding the command's name.
    /// </summary>
    protected string m_textOverride;

    #endregion

    #region Private properties.

    private bool m_isInitialized;
    
    private System.Nullable<System.Guid> m_lastDownCommandId;

    #endregion

    /// <summary>
    /// Gets or sets the command to be executed when Enhanaced Command is given on mouse down
    /// </summary>
    public System.Guid EnhancedDownCommand
    {
        get { return (System.Guid)GetValue(EnhancedDownCommandProperty); }
        set { SetValue(EnhancedDownCommandProperty, value); }
    }

    // Using a DependencyProperty as the backing store for EnhancedDownCommand.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty EnhancedDownCommandProperty =
        DependencyProperty.Register("EnhancedDownCommand", typeof(System.Guid), typeof(WorkspaceCommandButton), new PropertyMetadata(System.Guid.Empty, OnPropertyCommandChanged));

    /// <summary>
    /// Gets or sets the command to be executed when Enhanaced Command is given on mouse up
    /// </summary>
    public System.Guid EnhancedUpCommand
    {
        get { return (System.Guid)GetValue(EnhancedUpCommandProperty); }
        set { SetValue(EnhancedUpCommandProperty, value); }
    }

    // Using a DependencyProperty as the backing store for EnhancedUpCommand.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty EnhancedUpCommandProperty =
        DependencyProperty.Register("EnhancedUpCommand", typeof(System.Guid), typeof(WorkspaceCommandButton), new PropertyMetadata(System.Guid.Empty, OnPropertyCommandChanged));
}
