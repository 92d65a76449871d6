using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Monitors;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Abstract class for commands.
    /// </summary>
    public abstract class WorkspaceCommandItem : FrameworkElement
    {
        #region Registrations
        /// <summary>
        /// Ident of the command to execute.
        /// </summary>
        public static readonly DependencyProperty CommandIdProperty =
            DependencyProperty.Register("CommandId", typeof(Guid), typeof(WorkspaceCommandItem), new PropertyMetadata(Guid.Empty, OnPropertyCommandIdChanged));

        /// <summary>
        /// Generic context for the command.
        /// </summary>
        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(object), typeof(WorkspaceCommandItem), new PropertyMetadata(null, OnPropertyContextChanged));

        /// <summary>
        /// Name of command to show.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(WorkspaceCommandItem));

        /// <summary>
        /// Icon for the command to show.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(WorkspaceCommandItem));

        /// <summary>
        /// Defines if the command is currently available 
        /// or can be executed given the current context.
        /// </summary>
        public static readonly DependencyProperty IsAvailableProperty =
            DependencyProperty.Register("IsAvailable", typeof(bool), typeof(WorkspaceCommandItem));

        /// <summary>
        /// Parameter supplied to the command.
        /// </summary>
        public static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register("Parameter", typeof(object), typeof(WorkspaceCommandItem), new PropertyMetadata(null, OnPropertyParameterChanged));

        /// <summary>
        /// The target monitor on which the command is executed.
        /// </summary>
        public static readonly DependencyProperty TargetMonitorProperty =
            DependencyProperty.Register("TargetMonitor", typeof(IMonitor), typeof(WorkspaceCommandItem), new PropertyMetadata(null, OnPropertyTargetMonitorChanged));

        /// <summary>
        /// The command thunk to use for executing the command.
        /// </summary>
        public static readonly DependencyProperty ThunkProperty =
            DependencyProperty.Register("Thunk", typeof(ICommandThunk), typeof(WorkspaceCommandItem), new PropertyMetadata(null, OnPropertyThunkChanged));

        /// <summary>
        /// Workspace where the command has to be executed.
        /// </summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register("Workspace", typeof(IWorkspace), typeof(WorkspaceCommandItem), new PropertyMetadata(null, OnPropertyWorkspaceChanged));

        #endregion

        #region Properties.

        /// <summary>
        /// Gets or sets the ident of the command to execute.
        /// </summary>
        public Guid CommandId
        {
            get { return (Guid)GetValue(CommandIdProperty); }
            set { SetValue(CommandIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the generic context for the command.
        /// </summary>
        public object Context
        {
            get { return GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the name of command to show.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon for the command to show.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets or sets a flag that indicates
        /// if the command is currently available or it can be executed given the current context.
        /// </summary>
        public bool IsAvailable
        {
            get { return (bool)GetValue(IsAvailableProperty); }
            set { SetValue(IsAvailableProperty, value); }
        }

        /// <summary>
        /// Gets or sets the parameter supplied to the command.
        /// </summary>
        public object Parameter
        {
            get { return GetValue(ParameterProperty); }
            set { SetValue(ParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the scope of the command. (Optional.)
        /// </summary>
        public CommandScope? Scope { get; set; }

        /// <summary>
        /// Gets or sets the target monitor on which the command is executed.
        /// </summary>
        public IMonitor TargetMonitor
        {
            get { return (IMonitor)GetValue(TargetMonitorProperty); }
            set { SetValue(TargetMonitorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command thunk to use for executing the command.
        /// </summary>
        public ICommandThunk Thunk
        {
            get { return (ICommandThunk)GetValue(ThunkProperty); }
            set { SetValue(ThunkProperty, value); }
        }

        /// <summary>
        /// Gets or sets the workspace on which the command is invoked.
        /// </summary>
        public IWorkspace Workspace
        {
            get { return (IWorkspace)GetValue(WorkspaceProperty); }
            set { SetValue(WorkspaceProperty, value); }
        }

        private bool HasThunk
        {
            get
            {
                if (Thunk != null)
                    return true;

                var interactionProxy = BindingOperations.GetBindingExpression(this, ThunkProperty);
                if (interactionProxy != null)
                    return true;

                return false;
            }
        }

        #endregion

        private bool m_isInitialized;

        /// <summary>
        /// Initialize the command with specified workspace.
        /// </summary>
        /// <param name="workspace">Workspace to initialize for.</param>
        public void Initialize(IWorkspace workspace)
        {
            if (!m_isInitialized)
            {
                if (workspace == null)
                    throw new ArgumentNullException();

                m_isInitialized = true;

                Workspace = workspace;

                // Ensures we catch workspace.IsInitialized.
                if (!workspace.IsInitialized)
                    SubscribeWorkspace();

                SubscribeCommandManager();

                Update();
            }
        }

        /// <summary>
        /// Execute the internal command.
        /// </summary>
        public void Execute()
        {
            if (Workspace != null)
            {
                var commandContext = new CommandContext(Parameter, Scope);
                commandContext.TargetMonitor = TargetMonitor;
                if (HasThunk)
                {
                    Workspace.CommandManager.ExecuteCommand(CommandId, commandContext, Thunk);
                }
                else
                {
                    Workspace.CommandManager.ExecuteCommand(CommandId, commandContext);
                }
            }
        }

        /// <summary>
        /// Update the internal state of command.
        /// </summary>
        public virtual void Update()
        {
            IWorkspaceCommand command = null;
            var commandIsAvailable = false;

            if (Workspace != null)
            {
                command = Workspace.CommandManager[CommandId];

                if (command != null)
                {
                    var commandContext = new CommandContext(Parameter, Scope);
                    commandContext.TargetMonitor = TargetMonitor;
                    EvaluateCommandEventArgs result;
                    if (HasThunk)
                    {
                        result = Workspace.CommandManager.EvaluateCommand(CommandId, commandContext, Thunk);
                    }
                    else
                    {
                        result = Workspace.CommandManager.EvaluateCommand(CommandId, commandContext);
                    }
                    commandIsAvailable = result.CanExecute;

                    if (result.OverridenIcon != null)
                    {
                        Icon = result.OverridenIcon;
                    }
                    else if (command.Icon != null)
                    {
                        Icon = command.Icon;
                    }
                    if (result.OverridenName != null)
                    {
                        Header = result.OverridenName;
                    }
                    else
                    {
                        Header = command.Name;
                    }
                }
            }

            IsAvailable = commandIsAvailable;
            if (null != command && !FeatureAvailabilityManager.Instance.IsAvailable(command.GetType()))
                IsAvailable = false;
        }

        /// <summary>
        /// Initializes a new instance of the WorkspaceCommandItem class.
        /// </summary>
        protected WorkspaceCommandItem()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void SubscribeCommandManager()
        {
            if (Workspace != null && Workspace.CommandManager != null)
            {
                Workspace.CommandManager.CommandInvalidated += OnCommandManagerCommandInvalidated;
            }
        }

        private void SubscribeWorkspace()
        {
            if (Workspace != null)
            {
                Workspace.Initialized += OnWorkspaceInitialized;
            }
        }

        private void UnsubscribeCommandManager()
        {
            if (Workspace != null && Workspace.CommandManager != null)
            {
                Workspace.CommandManager.CommandInvalidated -= OnCommandManagerCommandInvalidated;
            }
        }

        private void UnsubscribeWorkspace()
        {
            if (Workspace != null)
            {
                Workspace.Initialized -= OnWorkspaceInitialized;
            }
        }

        /// <summary>
        /// Called when value of the CommandId property changed.
        /// </summary>
        protected virtual void OnCommandIdChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when value of the Context property changed.
        /// </summary>
        protected virtual void OnContextChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when value of the Parameter property changed.
        /// </summary>
        protected virtual void OnParameterChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when value of the TargetMonitor property changed.
        /// </summary>
        protected virtual void OnTargetMonitorChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when value of the Thunk property changed.
        /// </summary>
        protected virtual void OnThunkChanged()
        {
            Update();
        }

        /// <summary>
        /// Called when the value of Workspace property changed.
        /// </summary>
        protected virtual void OnWorkspaceChanged()
        {
            if (Workspace != null)
            {
                Initialize(Workspace);
            }
        }

        /// <summary>
        /// Handles changes of the CommandId property.
        /// </summary>
        private static void OnPropertyCommandIdChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var command = sender as WorkspaceCommandItem;
            if (command != null)
            {
                command.OnCommandIdChanged();
            }
        }

        /// <summary>
        /// Handles changes of the Context property.
        /// </summary>
        private static void OnPropertyContextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var command = sender as WorkspaceCommandItem;
            if (command != null)
            {
                command.OnContextChanged();
            }
        }

        /// <summary>
        /// Handles changes of the Parameter property.
        /// </summary>
        private static void OnPropertyParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var command = sender as WorkspaceCommandItem;
            if (command != null)
            {
                command.OnParameterChanged();
            }
        }

        /// <summary>
        /// Handles changes of the TargetMonitor property.
        /// </summary>
        private static void OnPropertyTargetMonitorChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var command = sender as WorkspaceCommandItem;
            if (command != null)
            {
                command.OnTargetMonitorChanged();
            }
        }

        /// <summary>
        /// Handles changes of the Thunk property.
        /// </summary>
        private static void OnPropertyThunkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var command = sender as WorkspaceCommandItem;
            if (command != null)
            {
                command.OnThunkChanged();
            }
        }

        /// <summary>
        /// Handles changes of the Workspace property.
        /// </summary>
        private static void OnPropertyWorkspaceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var command = sender as WorkspaceCommandItem;
            if (command != null)
            {
                var oldWorkspace = e.OldValue as IWorkspace;
                if (oldWorkspace != null && command.m_isInitialized)
                {
                    oldWorkspace.Initialized -= command.OnWorkspaceInitialized;
                    if (oldWorkspace.CommandManager != null)
                        oldWorkspace.CommandManager.CommandInvalidated -= command.OnCommandManagerCommandInvalidated;
                    command.m_isInitialized = false;
                }
                command.OnWorkspaceChanged();
            }
        }

        private void OnCommandManagerCommandInvalidated(object sender, CommandInvalidatedEventArgs e)
        {
            if (e.Command.Id == CommandId && e.Context == Context)
            {
                Update();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (m_isInitialized)
            {
                UnsubscribeCommandManager();
                SubscribeCommandManager();
                Update();
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (m_isInitialized)
            {
                UnsubscribeCommandManager();
            }
        }

        private void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
            Update();
            UnsubscribeWorkspace();
        }
    }
}
