// Stand-in for the workspace host's shell base (the host framework is not here; WPF, which does not run under Mono):
// the workspace of a client application. Initialize creates its options, components, root task, command manager (with
// the workspace's own commands: the options, sorting a monitor's pages) and modules in that order and then tells it is
// initialized; the application adds its monitors (screen windows) with AddMonitor. The derived shell fills the Create*
// members with its own classes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Lantedor.Diagnostics.Logging;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Components;
using Lantedor.Workspace.Modules;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Options;
using Lantedor.Workspace.Pages;
using Lantedor.Workspace.Services;
using Lantedor.Workspace.Tasks;

namespace Lantedor.Workspace
{
    public abstract class Workspace : DependencyObject, IWorkspace, IDisposable
    {
        public static readonly DependencyProperty IsAdministratorProperty =
            DependencyProperty.Register("IsAdministrator", typeof(bool), typeof(Workspace), new PropertyMetadata(false));

        public static readonly DependencyProperty IsConnectedProperty =
            DependencyProperty.Register("IsConnected", typeof(bool), typeof(Workspace), new PropertyMetadata(false));

        public static readonly DependencyProperty IsMultipleMonitorProperty =
            DependencyProperty.Register("IsMultipleMonitor", typeof(bool), typeof(Workspace), new PropertyMetadata(false, (d, e) => ((Workspace)d).IsMultipleMonitorPropertyChanged?.Invoke(d, EventArgs.Empty)));

        static readonly ILogger s_logger = GlobalLogManager.GetClassLogger(typeof(Workspace));

        readonly ObservableCollection<MonitorBase> m_monitors = new ObservableCollection<MonitorBase>();
        MonitorBase m_activeMonitor;

        protected Workspace()
        {
            Services = new ServiceCollection();
            Modules = new ModuleCollection();
        }

        public event EventHandler<InitializedEventArgs> Initialized;

        public event EventHandler<InitializingEventArgs> Initializing;

        /// <summary>
        /// Raised when the task extensions may have changed what they offer (after a log-on or a log-off).
        /// </summary>
        public event EventHandler TaskExtensionsRefreshed;

        /// <summary>
        /// The name under which the application connects to the directory.
        /// </summary>
        public abstract string ApplicationName { get; }

        public Guid ApplicationGuid { get; set; }

        public bool ForceFullscreen { get; set; }

        public bool TestMode { get; set; }

        /// <summary>
        /// Whether the workspace shows no messages (a test run).
        /// </summary>
        public bool IsSilentMode { get; set; }

        /// <summary>
        /// Whether the custom modules are left out (the command line's /SafeMode).
        /// </summary>
        public bool SafeMode { get; protected set; }

        public bool IsInitialized { get; private set; }

        public bool IsAdministrator
        {
            get { return (bool)GetValue(IsAdministratorProperty); }
            set { SetValue(IsAdministratorProperty, value); }
        }

        public bool IsConnected
        {
            get { return (bool)GetValue(IsConnectedProperty); }
            set { SetValue(IsConnectedProperty, value); }
        }

        public bool IsMultipleMonitor
        {
            get { return (bool)GetValue(IsMultipleMonitorProperty); }
            set { SetValue(IsMultipleMonitorProperty, value); }
        }

        public virtual string LocalApplicationDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public virtual string MachineApplicationDataFolder => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public virtual bool SupportsMultipleScreen => true;

        protected virtual bool IsDebug => false;

        public ServiceCollection Services { get; }

        public ModuleCollection Modules { get; }

        public OptionsCollection Options { get; private set; }

        public IComponentCollection Components { get; private set; }

        public ITaskExtension TaskExtensions { get; private set; }

        public ICommandManager CommandManager { get; private set; }

        public IMonitor ActiveMonitor
        {
            get { return m_activeMonitor; }
            set { SetActiveMonitor((MonitorBase)value); }
        }

        public IEnumerable<IMonitor> Monitors => m_monitors;

        public event EventHandler IsMultipleMonitorPropertyChanged;

        public IMonitor DefaultMonitor => m_monitors.FirstOrDefault(monitor => monitor.IsDefault) ?? m_monitors.FirstOrDefault();

        /// <summary>
        /// Adds a monitor (a screen window) to the workspace: initializes it, lets the workspace approve the pages added to
        /// it and hear of those removed and of its window closing, and makes it the active monitor.
        /// </summary>
        public void AddMonitor(MonitorBase monitor)
        {
            monitor.Initialize(this);
            monitor.Pages.PageAdding += OnMonitorPageAdding;
            monitor.Pages.PageRemoved += OnMonitorPageRemoved;
            if (monitor.Window != null)
            {
                monitor.Window.Closing += OnMainWindowClosing;
            }
            m_monitors.Add(monitor);
            SetActiveMonitor(monitor);
        }

        public void SetActiveMonitor(MonitorBase monitor)
        {
            MonitorBase oldValue = m_activeMonitor;
            if (oldValue != monitor)
            {
                m_activeMonitor = monitor;
                OnActiveMonitorChanged(oldValue, monitor);
            }
        }

        public virtual void Initialize()
        {
            RaiseInitializing(new InitializingEventArgs(0));
            SubscribeApplication();
            Options = (OptionsCollection)CreateOptions();
            Options.Initialize(this);
            LoadOptions();
            Components = CreateComponents();
            TaskExtensions = CreateRootTaskExtension();
            (TaskExtensions as IWorkspaceExtension)?.Initialize(this);
            InitializeCommandManager();
            InitializeModules(10, 100);
            IsInitialized = true;
            OnInitialized(new InitializedEventArgs());
        }

        public virtual void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            command.Evaluate(args);
        }

        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            command.Execute(args);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeApplication();
                CleanupModules();
                CleanupCommandManager();
                foreach (MonitorBase monitor in m_monitors.ToList())
                {
                    monitor.Dispose();
                }
                m_monitors.Clear();
                Options?.Dispose();
            }
        }

        protected abstract ICommandManager CreateCommandManager();

        protected abstract IComponentCollection CreateComponents();

        protected abstract IOptionsCollection CreateOptions();

        protected abstract ITaskExtension CreateRootTaskExtension();

        /// <summary>
        /// Reads the workspace's settings from the application's command line.
        /// </summary>
        protected virtual void LoadSettings()
        {
            var application = System.Windows.Application.Current as WorkspaceApplication;
            SafeMode = application?.Parameters?.SafeMode ?? false;
        }

        protected virtual void LoadOptions()
        {
            Options.LoadOptions();
        }

        protected virtual void InitializeCommandManager()
        {
            CommandManager = CreateCommandManager();
            var commandManager = CommandManager as Commands.CommandManager;
            if (commandManager != null)
            {
                commandManager.Initialize();
                commandManager.RegisterCommand(new StandardCommand(this, Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.DisplayOptions, "Options", CommandScope.Workspace));
                commandManager.RegisterCommand(new StandardCommand(this, Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.SortPages, "Sort pages", CommandScope.Monitor));
                // Carried out by the active page (a configuration page saves or drops the changes of its entity, shows its camera).
                commandManager.RegisterCommand(new StandardCommand(this, Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.Commit, "Apply", CommandScope.Monitor));
                commandManager.RegisterCommand(new StandardCommand(this, Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.Rollback, "Cancel", CommandScope.Monitor));
                commandManager.RegisterCommand(new StandardCommand(this, Lantedor.Epsilon.Common.Interfaces.Commands.WorkspaceCommands.ShowVideoPreview, "Video preview", CommandScope.Monitor));
            }
        }

        /// <summary>
        /// Loads the workspace's modules, reporting the progress between the two values.
        /// </summary>
        protected virtual void InitializeModules(int minProgress, int maxProgress)
        {
            foreach (IModule module in Modules)
            {
                module.Load();
            }
            RaiseInitializing(new InitializingEventArgs(maxProgress));
        }

        protected virtual void CleanupCommandManager()
        {
            (CommandManager as IDisposable)?.Dispose();
        }

        protected virtual void CleanupModules()
        {
            foreach (IDisposable module in Modules.OfType<IDisposable>())
            {
                module.Dispose();
            }
            Modules.Clear();
        }

        /// <summary>
        /// The identifier under which the application connects: its own guid, or a new one when it has none.
        /// </summary>
        protected Guid RetrieveApplicationIdentifier()
        {
            if (ApplicationGuid == Guid.Empty)
            {
                ApplicationGuid = Guid.NewGuid();
            }
            return ApplicationGuid;
        }

        protected virtual void OnInitialized(InitializedEventArgs e)
        {
            Initialized?.Invoke(this, e);
        }

        protected void RaiseInitializing(InitializingEventArgs e)
        {
            Initializing?.Invoke(this, e);
        }

        protected void RaiseModulesLoaded()
        {
            Modules.OnLoaded();
        }

        protected void RaiseModulesUnloaded()
        {
            Modules.OnUnloaded();
        }

        protected void RefreshTaskExtensions()
        {
            TaskExtensionsRefreshed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnActiveMonitorChanged(MonitorBase oldValue, MonitorBase newValue)
        {
        }

        protected virtual void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
        }

        protected virtual void OnMonitorPageAdding(object sender, CancelEventArgs e)
        {
        }

        protected virtual void OnMonitorPageRemoved(object sender, PageRemovedEventArgs e)
        {
        }

        protected virtual void SubscribeApplication()
        {
        }

        protected virtual void UnsubscribeApplication()
        {
        }

        protected void Trace(string message, Exception exception)
        {
            s_logger.TraceError(exception, "{0}", message);
        }

        protected void Log(string message)
        {
            s_logger.TraceInformation("{0}", message);
        }
    }
}
