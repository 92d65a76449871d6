#region Imports


using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;

using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

using Lantedor.HealthMonitoring;
using Lantedor.HealthMonitoring.Providers;
using Lantedor.Platform.Common.Core.PluginInstaller;
using Lantedor.Platform.Interfaces.Workspace;
using Lantedor.Platform.Security.Privileges;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Platform.Windows.Data;
using Lantedor.Platform.Workspace.Command;
using Lantedor.Platform.Workspace.Components;
using Lantedor.Platform.Workspace.Modules;
using Lantedor.Platform.Workspace.Options;
using Lantedor.Platform.Workspace.Privileges;
using Lantedor.Platform.Workspace.Tasks;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.DSProxy;
using Lantedor.Sentinel.Resources;
using Lantedor.ServiceModel.Publishing;
using Lantedor.ServiceModel.Publishing.Core;
using Lantedor.ServiceModel.Publishing.Diagnostics;
using Lantedor.Synergis.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Workspace;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Configuration.Settings.Sections;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Controls.CustomWindow;
using Lantedor.Windows.Controls.Options;
using Lantedor.Windows.Data.Diagnostics;
using Microsoft.Win32;

using IRestartableApplication = Lantedor.Workspace.IWorkspace;
using IRestartableApplicationAdapter = Lantedor.Workspace.IWorkspaceAdapter;
using Guids = Lantedor.Synergis.Common.Guids;

using OptionsDlg = Lantedor.Windows.Controls.Options.OptionsDlg;
using RestartableApplication = Lantedor.Workspace.Workspace;

#endregion


namespace Lantedor.Platform.Workspace
{
    /// <summary>
    /// Base class of a Lantedor workspace containing essentials feature/component
    /// to assemble a Sentinel ready WPF application.
    /// </summary>
    public abstract class Workspace : RestartableApplication, IWorkspace, IWorkspaceSdkSupport, IApplicationAware
    {
        #region Events

        /// <summary>
        /// Occurs when the proxy is connected to the directory.
        /// </summary>
        public event EventHandler<LoggedOnEventArgs> Connected;

        /// <summary>
        /// Occurs when the proxy is disconnected to the directory.
        /// </summary>
        public event EventHandler<LoggedOffEventArgs> Disconnected;

        /// <summary>
        /// Occurs when the workspace has finished its initialization process.
        /// </summary>
        public event EventHandler<Lantedor.Workspace.InitializedEventArgs> PostInitialized;

        #endregion

        #region Constants

        /// <summary>
        /// Initializes static members of the <see cref="Workspace"/> class.
        /// </summary>
        static Workspace()
        {
            var config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (config != null)
            {
                s_tilePluginsSecurity = config.Security.TilePluginsSecurity;
            }
        }

        /// <summary>
        /// Identifies the IsIdleMode dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIdleModeProperty =
            DependencyProperty.Register("IsIdleMode", typeof (bool), typeof (Workspace), new PropertyMetadata(false, OnPropertyIsIdleModeChanged));

        /// <summary>
        /// Identifies the IsIdleWarningMode dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIdleWarningModeProperty =
            DependencyProperty.Register("IsIdleWarningMode", typeof(bool), typeof(Workspace), new PropertyMetadata(false, OnPropertyIsIdleWarningModeChanged));

        /// <summary>
        /// Identifies the IsOfflineMode dependency property.
        /// </summary>
        public static readonly DependencyProperty IsOfflineModeProperty =
            DependencyProperty.Register("IsOfflineMode", typeof (bool), typeof (Workspace), new PropertyMetadata(false, OnPropertyIsOfflineModeChanged));

        #endregion

        #region Fields

        readonly System.Windows.Application m_application;

        // List of Custom page types of which a cannot load task message has already been displayed.
        private readonly List<Type> m_cannotLoadTaskMessageDisplayedTypes = new List<Type>();

        private static readonly SecurityAction s_tilePluginsSecurity;

        IWorkspaceAdapter m_adapter;
        GNetServer m_gNetServer;

        // Workspace Services
        IKeyboardInputManagerService m_keyboardInputManagerService;

        int m_maxPageCount;
        readonly Lantedor.Platform.Workspace.Modules.ModuleLoader m_moduleLoader = new Lantedor.Platform.Workspace.Modules.ModuleLoader();
        readonly List<Lantedor.Workspace.Modules.IModule> m_modulesToInitialize = new List<Lantedor.Workspace.Modules.IModule>();
        OptionsDlg m_optionsDlg;
        ProxyConnectionStatusProvider m_proxyStatusProvider;
        Guid m_workspaceIdentifier;
        private HealthMonitoringSession m_healthMonitoringSession;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Workspace"/> class.
        /// </summary>
        protected Workspace()
        {
            m_application = Application.Current;
            IsSilentMode = false; // Default value for SilentMode must not depend on current Cultures (Windows user regional settings).
            IsFirstLogon = true;

            WorkspaceOptimizer.Start();
            InitializeGNetServer();
        }

        #endregion

        #region Properties


        /// <summary>
        /// Gets the current workspace application type.
        /// </summary>
        /// <value>The type of the application.</value>
        public abstract ApplicationType ApplicationType { get; }


        /// <summary>
        /// Gets the command manager.
        /// </summary>
        /// <value>The command manager.</value>
        public new ICommandManager CommandManager => (ICommandManager)base.CommandManager;


        /// <summary>
        /// Gets if it's a debug version of Sentinel or not.
        /// </summary>
        protected override bool IsDebug => false;

        /// <summary>
        /// In case the first logon fails, the status of IsFirstLogon is important when the user retry to connect.
        /// We could not rely on IsLoggedOn from the proxy, because the user automatically go in offline mode.
        /// </summary>
        /// <value><c>true</c> if this instance is first logon; otherwise, <c>false</c>.</value>
        public bool IsFirstLogon { get; private set; }


        /// <summary>
        /// Indicates whether the workspace is in idle mode.
        /// </summary>
        /// <value><c>true</c> if this instance is in idle mode; otherwise, <c>false</c>.</value>
        public bool IsIdleMode => (bool)GetValue(IsIdleModeProperty);

        /// <summary>
        /// Indicates whether the workspace is in idle warning mode.
        /// </summary>
        /// <value><c>true</c> if this instance is in idle warning mode; otherwise, <c>false</c>.</value>
        public bool IsIdleWarningMode => (bool)GetValue(IsIdleWarningModeProperty);

        /// <summary>
        /// Gets a value indicating whether the offline mode is enabled.
        /// </summary>
        /// <value><c>true</c> when the offline mode is enabled; otherwise, <c>false</c>.</value>
        public bool IsOfflineMode => (bool)GetValue(IsOfflineModeProperty);


        /// <summary>
        /// Gets the name of the special folder to hold local application states.
        /// NB: For backward compatibility, we must use the directory service provider name as there is
        /// no system configuration yet.
        /// <para/>
        /// <c>LocalApplicationData/Provider Name</c>
        /// </summary>
        /// <value>The name of the local application data folder.</value>
        public override string LocalApplicationDataFolder => Product.LocalApplicationData;


        /// <summary>
        /// Gets the name of the special folder to hold machine-wide application states.
        /// NB: For backward compatibility, we must use the directory service provider name as there is
        /// no system configuration yet.
        /// <para/>
        /// <c>MachineApplicationData/Provider Name</c>
        /// </summary>
        /// <value>The name of the machine application data.</value>
        public override string MachineApplicationDataFolder => Product.MachineApplicationData;


        /// <summary>
        /// Gets the privileges for the user.
        /// </summary>
        public PrivilegesManager Privileges { get; private set; }


        /// <summary>
        /// Gets the Datastore proxy.
        /// </summary>
        public IDatastoreProxy Proxy { get; private set; }


        /// <summary>
        /// Gets the SDK engine.
        /// </summary>
        public object Sdk { get; private set; }


        /// <summary>
        /// Gets a value indicating whether the user interface supports multiple monitor (scree).
        /// </summary>
        public override bool SupportsMultipleScreen
        {
            get
            {
                var config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
                return (config == null) || config.Workspace.SupportsMultipleScreen;
            }
        }

        /// <summary>
        /// Gets the Wrapper.
        /// </summary>
        public object Wrapper { get; protected set; }

        #endregion

        #region IWorkspace implementation
        Lantedor.Epsilon.Common.Interfaces.Privileges.IPrivilegesManager IWorkspace.Privileges => Privileges;
        #endregion

        #region Private Static Methods

        static void OnPropertyIsIdleModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var workspace = d as Workspace;
            workspace?.OnIsIdleModeChanged();
        }

        static void OnPropertyIsIdleWarningModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var workspace = d as Workspace;
            workspace?.OnIsIdleWarningModeChanged();
        }

        static void OnPropertyIsOfflineModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var workspace = d as Workspace;
            workspace?.OnIsOfflineModeChanged();
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Releases the resources used by the workspace.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeOptionsDialog();
            }

            base.Dispose(disposing);

            if (m_proxyStatusProvider != null)
            {
                if (ApplicationType == ApplicationType.SecurityDesk || ApplicationType == ApplicationType.XA)
                {
                    HealthMonitoringSession.SingleInstance.Unregister(m_proxyStatusProvider);
                }
                else if (m_healthMonitoringSession != null)
                {
                    m_healthMonitoringSession.Unregister(m_proxyStatusProvider);
                }

                m_proxyStatusProvider.Dispose();
                m_proxyStatusProvider = null;
            }

            CleanupPrivilegesManager();
            CleanupProxy();
        }

        /// <summary>
        /// Called when the active monitor changes.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnActiveMonitorChanged(Lantedor.Workspace.Monitors.MonitorBase oldValue, Lantedor.Workspace.Monitors.MonitorBase newValue)
        {
            base.OnActiveMonitorChanged(oldValue, newValue);
            CommandManager.Context.UpdateContext();
        }

        /// <summary>
        /// Called when the application exit.
        /// </summary>
        protected virtual void OnApplicationExit(object sender, ExitEventArgs e)
        {
            int shutdownTimeout = 5000;
            var config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (config != null)
            {
                shutdownTimeout = config.Workspace.ShutdownTimeout;
            }
            Proxy.Shutdown(shutdownTimeout);
        }

        /// <summary>
        /// Called when the workspace completed the initialization process
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnInitialized(Lantedor.Workspace.InitializedEventArgs e)
        {
            base.OnInitialized(e);

            // Load keyboard input manager
            m_keyboardInputManagerService = Services.Get<IKeyboardInputManagerService>();
            if (m_keyboardInputManagerService != null)
            {
                ((Lantedor.Workspace.IWorkspaceExtension)m_keyboardInputManagerService).Initialize(this);
                ((Lantedor.Workspace.Commands.ICommandManager)CommandManager).RegisterInputManager(m_keyboardInputManagerService);
            }

            var directoryService = Services.Get<IDirectoryService>();
            if (directoryService != null)
            {
                var binding = new Binding
                    {
                        Source = directoryService,
                        Path = new PropertyPath("IsOfflineMode"),
                        Mode = BindingMode.OneWay
                    };
                BindingOperations.SetBinding(this, IsOfflineModeProperty, binding);
            }

            if (directoryService != null)
            {
                var binding = new Binding
                    {
                        Source = directoryService,
                        Path = new PropertyPath("IsIdleMode"),
                        Mode = BindingMode.OneWay
                    };
                BindingOperations.SetBinding(this, IsIdleModeProperty, binding);
            }

            if (directoryService != null)
            {
                var binding = new Binding
                {
                    Source = directoryService,
                    Path = new PropertyPath("IsIdleWarningMode"),
                    Mode = BindingMode.OneWay
                };
                BindingOperations.SetBinding(this, IsIdleWarningModeProperty, binding);
            }

            m_proxyStatusProvider = new ProxyConnectionStatusProvider(Proxy);

            if (ApplicationType == ApplicationType.SecurityDesk || ApplicationType == ApplicationType.XA)
            {
                HealthMonitoringSession.SingleInstance.ApplyPolicy(Proxy);
                HealthMonitoringSession.SingleInstance.Register(m_proxyStatusProvider);
            }
            else
            {
                if (m_workspaceIdentifier == Guid.Empty)
                {
                    m_workspaceIdentifier = Guid.NewGuid();
                }

                m_healthMonitoringSession = HealthMonitoringSession.Open(m_workspaceIdentifier);

                m_healthMonitoringSession.Register(m_proxyStatusProvider);
            }

            PostInitialized?.Invoke(this, e);
        }

        void OnInitialEntityQueryCompleted(IAsyncResult ar)
        {
            var configuration = Proxy.EntityManager.SystemConfiguration;
            if (configuration != null)
            {
                var license = configuration.License;
                if (license != null)
                {
                    OnLicenseAcquired(license);
                }
            }
        }

        void OnLicenseAcquired(Sentinel.Common.Interfaces.License.ITLicenseInfo license)
        {
            if (license != null)
            {
                Branding.SetIgnoreFlag(!license.UseCustomBranding);
            }
        }

        /// <summary>
        /// Called when the <see cref="IsIdleMode"/> value has changed.
        /// </summary>
        protected virtual void OnIsIdleModeChanged()
        {
        }

        /// <summary>
        /// Called when the <see cref="IsIdleWarningMode"/> value has changed.
        /// </summary>
        protected virtual void OnIsIdleWarningModeChanged()
        {
        }

        /// <summary>
        /// Called when the <see cref="IsOfflineMode"/> value has changed.
        /// </summary>
        protected virtual void OnIsOfflineModeChanged()
        {
        }

        /// <summary>
        /// Called when the workspace is closing.
        /// </summary>
        protected override void OnMainWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (Proxy != null && Proxy.IsLoggedOn && !Privileges.HasPrivilege(Privilege.ChangeClientViews) && Proxy.CurrentUserGuid != Lantedor.Synergis.Common.Guids.Administrator)
            {
                bool result;
                using (var authorizationDialog = new AuthorizationDlg())
                {
                    authorizationDialog.Initialize(this);
                    result = authorizationDialog.RequestAuthorization(Privilege.ChangeClientViews);
                }
                e.Cancel = !result;
            }

            base.OnMainWindowClosing(sender, e);

            if (e.Cancel == false && Proxy != null && Proxy.IsLoggedOn)
            {
                e.Cancel = !Proxy.LogOff();
            }
        }

        /// <summary>
        /// Called when a monitor is adding one or more Pages.
        /// </summary>
        protected override void OnMonitorPageAdding(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Lantedor.Workspace.Pages.PageAddingEventArgs arguments = e as Lantedor.Workspace.Pages.PageAddingEventArgs;

            if (arguments == null)
            {
                return;
            }

            if (arguments.Page is ICustomPage)
            {
                ICustomPage page = (ICustomPage)arguments.Page;

                if (page.TaskType != null)
                {
                    // Check if the page is associated to a registered task.
                    var versionConflictError = Proxy.SdkCertificateManager.RegisterCertificate(page.TaskType);

                    if (versionConflictError != SdkCertificateRegistrationError.Ok)
                    {
                        if (arguments.Monitor.IsLoadingPages)
                        {
                            if (m_cannotLoadTaskMessageDisplayedTypes.Contains(page.TaskType))
                            {
                                e.Cancel = true;
                                return;
                            }

                            m_cannotLoadTaskMessageDisplayedTypes.Add(page.TaskType);
                        }

                        WorkspaceMessageBox.Show(TLanguage.GetString(7410) + " '" + page.TaskType + "'",
                            TLanguage.GetString(versionConflictError.GetEnumerationAttribute().ResourceId),
                            TLanguage.GetString(25),
                            EmoMessageBoxImage.Warning, TimeSpan.FromSeconds(10));

                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    var certificateError = SdkCertificateRegistrationError.NoCertificate;

                    WorkspaceMessageBox.Show(
                        TLanguage.GetString(7410),
                        TLanguage.GetString(certificateError.GetEnumerationAttribute().ResourceId),
                        TLanguage.GetString(25),
                        EmoMessageBoxImage.Warning,
                        TimeSpan.FromSeconds(10));

                    e.Cancel = true;
                    return;
                }
            }

            if (Monitors.Sum(monitor => monitor.Pages.Count) >= m_maxPageCount)
            {
                WorkspaceMessageBox.Show(TLanguage.GetString(7089), String.Empty,
                    TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Called when the monitor removes or clears one or more pages.
        /// </summary>
        protected override void OnMonitorPageRemoved(object sender, Lantedor.Workspace.Pages.PageRemovedEventArgs e)
        {
            foreach (Lantedor.Workspace.Pages.IPage page in e.Pages)
            {
                if (page is ICustomPage)
                {
                    ICustomPage customPage = (ICustomPage)page;

                    if (customPage.TaskType != null)
                    {
                        // Unregister the task with the proxy.
                        Proxy.SdkCertificateManager.UnRegisterCertificate(customPage.TaskType);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the proxy has been logged off.
        /// </summary>
        protected virtual void OnProxyLoggedOff(LoggedOffEventArgs e)
        {
            IsFirstLogon = false;
            m_cannotLoadTaskMessageDisplayedTypes.Clear();
        }

        /// <summary>
        /// Called when the proxy has been logged on.
        /// </summary>
        protected virtual void OnProxyLoggedOn(LoggedOnEventArgs e)
        {

        }

        private void OnOptionsDlgImportingDone(object sender, ImportingDoneEventArgs e)
        {
            if (e.WasSuccessful)
            {
                var result = EmoMessageBox.Show(
                    TLanguage.GetString(522),
                    TLanguage.GetString(10555),
                    TLanguage.GetString(853),
                    TLanguage.GetString(10532),
                    EmoMessageBoxImage.Question,
                    EmoMessageBoxInput.Primary);

                if (result.Input == EmoMessageBoxInput.Primary)
                {
                    // Restart the application.
                    var shellService = Services.Get<IShellService>();
                    if (shellService != null)
                    {
                        shellService.RestartApplication();
                    }
                }
            }
        }

        #endregion

        #region Proxy Handlers

        private void OnProxyBeforeLoggedOn(object sender, LoggedOnEventArgs e)
        {
            // Load any module that haven't been loaded yet and may be applicable to the proxy instance type.
            LoadModulesWhenConnected();
        }

        /// <summary>
        /// Called when the proxy has been logged off.
        /// </summary>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            IsAdministrator = false;
            IsConnected = false;
            DisposeOptionsDialog();

            // Request derived classes to do some work.
            OnProxyLoggedOff(e);

            // Fire the disconnected event.
            Disconnected?.Invoke(sender, e);

            // Refresh tasks.
            RefreshTaskExtensions();

            RaiseModulesUnloaded();
        }

        /// <summary>
        /// Called when the proxy has been logged on.
        /// </summary>
        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            IsAdministrator = Proxy.IsAdministrator;
            IsConnected = true;
            LaunchInitialQuery();

            // Request derived classes to do some work.
            OnProxyLoggedOn(e);

            // Fire the connected event.
            Connected?.Fire(sender, e);

            // Refresh tasks.
            RefreshTaskExtensions();
        }

        private void OnProxyFileCacheManagerTilePluginDownloadCallback(object sender, TilePluginDownloadEventArgs e)
        {
            e.Cancel = s_tilePluginsSecurity == SecurityAction.Deny;
        }

        void OnRolesQueryCompleted(IAsyncResult ar)
        {
            var result = Proxy.EntityManager.EndEntityQuery(ar);
            if (result != null)
            {
                var reportQuery = new EntityGuidQuery();
                foreach (var guid in result.Results)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(guid);
                    if (entity != null)
                    {
                        reportQuery.AddQuery(guid, entity.Type, ValidFlags.Custom | ValidFlags.Name);
                    }
                }

                Proxy.EntityManager.BeginEntityQuery(reportQuery);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Attaches the specified <see cref="IWorkspaceAdapter"/> implementation.
        /// </summary>
        public void Attach(IWorkspaceAdapter adapter)
        {
            m_adapter = adapter;
        }

        /// <summary>
        /// Evaluates a command before it is executed.
        /// </summary>
        public override void EvaluateCommand(Lantedor.Workspace.Commands.IWorkspaceCommand command, Lantedor.Workspace.Commands.EvaluateCommandEventArgs args)
        {
            if (command.Id == WorkspaceCommands.DisplayOptions)
            {
                var isOptionDlgActive = m_optionsDlg != null && m_optionsDlg.IsActive;
                var bProceed = true;
                if (Proxy.ApplicationType == ApplicationType.SecurityDesk)
                {
                    if (OptionsPermissionsSection.Current.AlwaysAllowPeripheralConfiguration)
                    {
                        bProceed = IsConnected && (Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ChangeSecurityDeskOptions) ||
                            !(args.Parameter is string) || (string)args.Parameter == "Peripherals");
                    }
                    else
                    {
                        bProceed = IsConnected && Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ChangeSecurityDeskOptions);
                    }
                }
                else if (Proxy.ApplicationType == ApplicationType.XA)
                {
                    bProceed = IsConnected;
                }
                args.CanExecute = bProceed && !isOptionDlgActive && !FeatureAvailabilityManager.IsSecurityCenterCompact;
                args.Handled = true;
            }

            if (args.Handled == false)
            {
                base.EvaluateCommand(command, args);
            }
        }

        /// <summary>
        /// Executes the specified workspace command.
        /// </summary>
        public override void ExecuteCommand(Lantedor.Workspace.Commands.IWorkspaceCommand command, Lantedor.Workspace.Commands.ExecuteCommandEventArgs args)
        {
            if (command.Id == WorkspaceCommands.DisplayOptions)
            {
                DisplayOptionsDialog(args.Parameter is string ? (string)args.Parameter : String.Empty);
                args.Handled = true;
            }

            if (args.Handled == false)
            {
                base.ExecuteCommand(command, args);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            Initialize(null, Guid.Empty);

            // We need the WorkspaceIdentifier to be the one of the Proxy we created.
            if (Proxy != null)
                m_workspaceIdentifier = Proxy.ApplicationGuid;
        }

        /// <summary>
        /// Initialize the workspace content with the specified proxy.
        /// </summary>
        public void Initialize(IDatastoreProxy proxy)
        {
            Initialize(proxy, proxy.ApplicationGuid);
        }

        public void Initialize(IDatastoreProxy proxy, Guid identifier)
        {
            m_workspaceIdentifier = identifier;

            // No workspace configuration can be done before
            m_moduleLoader.Initialize(this);

            LoadSettings();
            InitializeApplicationParameters();
            InitializeSdkLogging();
            InitializeProxy(proxy);
            InitializeProxyWorkspaceDependencies();
            InitializePrivilegesManager();
            FeatureAvailabilityManager.Instance.Initialize(this);
            base.Initialize();

            // Modules and custom privileges loading rely on CommandManager which is initialized and loaded from base initialization.
            InitializeCustomPrivileges();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called to cleanup the command manager.
        /// </summary>
        protected override void CleanupCommandManager()
        {
            base.CleanupCommandManager();

            if (m_keyboardInputManagerService != null)
            {
                ((Lantedor.Workspace.Commands.ICommandManager)CommandManager).UnregisterInputManager(m_keyboardInputManagerService);
            }
        }

        /// <summary>
        /// Called to cleanup modules.
        /// </summary>
        protected override void CleanupModules()
        {
            m_adapter?.UnloadCustomModules();
            base.CleanupModules();
        }

        /// <summary>
        /// Called to cleanup the proxy.
        /// </summary>
        protected virtual void CleanupProxy()
        {
            if (Proxy != null)
            {
                UnsubscribeProxy();
                Proxy.Dispose();
                Proxy = null;
            }
        }

        /// <summary>
        /// Creates the command manager.
        /// </summary>
        /// <returns>The command manager.</returns>
        protected override Lantedor.Workspace.Commands.ICommandManager CreateCommandManager()
        {
            return new CommandManager(this);
        }

        /// <summary>
        /// Creates the components manager.
        /// </summary>
        /// <returns>The components manager.</returns>
        protected override Lantedor.Workspace.Components.IComponentCollection CreateComponents()
        {
            return new ComponentCollection();
        }

        /// <summary>
        /// Create the options manager.
        /// </summary>
        /// <returns>The options manager.</returns>
        protected override Lantedor.Workspace.Options.IOptionsCollection CreateOptions()
        {
            return new OptionsCollection();
        }

        /// <summary>
        /// Creates the proxy of the current workspace instance.
        /// </summary>
        /// <returns>The created proxy implementation.</returns>
        protected virtual IDatastoreProxy CreateProxy()
        {
            return new TDSProxy(RetrieveApplicationIdentifier(), ApplicationName, ApplicationType);
        }

        /// <summary>
        /// Creates the root task extension.
        /// </summary>
        /// <returns>The root task extension.</returns>
        protected override Lantedor.Workspace.Tasks.ITaskExtension CreateRootTaskExtension()
        {
            return new RootTaskExtension();
        }

        /// <summary>
        /// Initializes the application parameters.
        /// </summary>
        protected virtual void InitializeApplicationParameters()
        {
            ForceFullscreen = false;
            TestMode = false;

            var app = PlatformApplication.Current;
            if (app != null)
            {
                ForceFullscreen = app.Parameters.ForceFullscreen ?? false;
                TestMode = app.Parameters.TestMode ?? false;

                Guid appGuid;
                Guid.TryParse(app.Parameters.ApplicationGuid, out appGuid);
                ApplicationGuid = appGuid;
            }
        }

        /// <summary>
        /// Initializes the command manager.
        /// </summary>
        protected override void InitializeCommandManager()
        {
            base.InitializeCommandManager();
            // Register a debug command
            ((Lantedor.Workspace.Commands.ICommandManager)this.CommandManager).RegisterHandler(".loaddiag", this.LoadDiagnosticModule);
        }

        /// <summary>
        /// Called to initializes custom modules and their privileges.
        /// </summary>
        protected virtual void InitializeCustomModules()
        {
            if (m_adapter != null && !SafeMode)
            {
                m_adapter.LoadCustomModules();
            }
        }

        /// <summary>
        /// Called to initialize custom privileges defined in xml files
        /// </summary>
        protected virtual void InitializeCustomPrivileges()
        {
            var pluginInstallationEntries = PluginInstaller.GetAllPluginInstallationEntries();

            foreach (PluginInstallationEntry pluginInstallationEntry in pluginInstallationEntries)
            {
                if (pluginInstallationEntry.Enabled)
                {
                    var clientModule = pluginInstallationEntry.ClientModule;
                    if (!String.IsNullOrWhiteSpace(clientModule))
                    {
                        var info =  new System.IO.FileInfo(clientModule);
                        int index = clientModule.Length - info.Extension.Length;
                        var path = clientModule.Substring(0, index) + ".privileges.xml";

                        if (!String.IsNullOrEmpty(path))
                        {
                            try
                            {
                                PrivilegeParser.AppendCustomPrivileges(path);
                            }
                            catch (Exception e)
                            {
                                ApplicationDiagnostic.Trace(
                                    String.Format("Error parsing privilege file {0}", path), e);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called to initializes workspace modules.
        /// </summary>
        /// <param name="minProgress">The minimum progress.</param>
        /// <param name="maxProgress">The maximum progress.</param>
        protected override void InitializeModules(int minProgress, int maxProgress)
        {
            try
            {
                ApplicationDiagnostic.EnterScope("Loading workspace modules");

                // Modules licenses not verified at this point
                var badModules = m_moduleLoader.GetUnlicensedModules();

                int range = maxProgress - minProgress;
                int progress = minProgress + (int)(range * 0.3); // Allocate the first part to Modules list retrieval

                // Check if any module is unloaded
                if (badModules.Count > 0)
                {
                    RaiseInitializing(new Lantedor.Workspace.InitializingEventArgs(progress));
                    int chunk = (maxProgress - progress) / badModules.Count;

                    foreach (var module in badModules)
                    {
                        InitializeAndLoadModule(module);
                        progress += chunk;
                        RaiseInitializing(new Lantedor.Workspace.InitializingEventArgs(progress));
                    }
                }

                InitializeCustomModules();
            }
            catch (Exception e)
            {
                Trace("An error occurs while loading workspace modules", e);
            }
            finally
            {
                ApplicationDiagnostic.ExitScope();
            }
        }

        /// <summary>
        /// Called to initializes proxy-related specified workspace dependencies.
        /// </summary>
        protected virtual void InitializeProxyWorkspaceDependencies()
        {
            InitializeAuditTrailsFormatters();
        }

        /// <summary>
        /// Initializes the Datastore proxy.
        /// </summary>
        /// <param name="proxy">The proxy to use as a preloaded instance.</param>
        protected virtual void InitializeProxy(IDatastoreProxy proxy)
        {
            // Create a proxy if necessary
            if (proxy == null)
            {
                proxy = CreateProxy();
            }

            // Setup Proxy
            {
                Proxy = proxy;
                if (proxy != null)
                {
                    proxy.Login.LogonTimeout = Timeout.InfiniteTimeSpan;

                    proxy.FileCacheManager.SetTilePluginDownloadCallback(OnProxyFileCacheManagerTilePluginDownloadCallback);

                    Sdk = new Lantedor.Sdk.Engine(proxy);
                    (Sdk as Lantedor.Sdk.IEngine).ViewLocalUpdatesAsRemote = true;

                    SubscribeProxy();
                }
            }
        }

        /// <summary>
        /// Called when launching query to get initial configuration.
        /// </summary>
        protected virtual void LaunchInitialQuery()
        {
            // We need to get the Licensing object before we do anything else.

            var workspaceQuery = new EntityGuidQuery();
            workspaceQuery.AddQuery(Guids.SystemConfiguration, EntityType.SystemConfiguration, ValidFlags.Name | ValidFlags.Version | ValidFlags.User | ValidFlags.Members | ValidFlags.Description | ValidFlags.Links | ValidFlags.Parent | ValidFlags.Settings | ValidFlags.License | ValidFlags.BackupError | ValidFlags.Custom | ValidFlags.Region | ValidFlags.Partitions | ValidFlags.Certificates | ValidFlags.Servers);
            workspaceQuery.AddQuery(Guids.Administrator, EntityType.User, ValidFlags.Name | ValidFlags.Custom | ValidFlags.Description | ValidFlags.Parent);
            workspaceQuery.AddQuery(Guids.Administrators, EntityType.UserGroup, ValidFlags.Name | ValidFlags.Custom | ValidFlags.Description | ValidFlags.Parent);
            workspaceQuery.AddQuery(Proxy.CurrentUserGuid, EntityType.User, ValidFlags.Name | ValidFlags.Custom | ValidFlags.Description | ValidFlags.Parent);
            workspaceQuery.AddQuery(Guids.SystemPartition, EntityType.Partition, ValidFlags.Name);

            Proxy.EntityManager.BeginEntityQuery(workspaceQuery, OnInitialEntityQueryCompleted, null);

            var rolesQuery = new EntityTypeQuery();
            rolesQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.Role));
            rolesQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.ExternalUserDirectory));
            Proxy.EntityManager.BeginEntityQuery(rolesQuery, OnRolesQueryCompleted, null);

            // Fetch general information from the machine
            // This call is done in a working thread to avoid blocking the application initialization
            ThreadPool.QueueUserWorkItem(e =>
            {
                try
                {

                    // Read the local network and locator endpoints keys
                    var configuration = Proxy.EntityManager.SystemConfiguration;
                    if (configuration != null)
                    {
                        Guid currentLocalNetwork = configuration.LocalNetwork;
                        IEnumerable<System.Net.IPEndPoint> locatorEndPoints = configuration.LocatorEndPoints;
                    }

                    // Pre-fetch all entities data
                    var results = Lantedor.Directory.Proxy.Helpers.PrefetchHelper.PrefetchEntitiesStandard(Proxy, Proxy.ApplicationGuid, ValidFlags.Name | ValidFlags.Version);
                }
                catch (Exception ex)
                {
                    var message = $@"Exception when getting local network and locator end points: {ex}";
                    Log(message);
                }
            });
        }

        private void LoadDiagnosticModule()
        {
            string filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(WpfApplication.ExecutablePath), "Lantedor.Platform.Module.Diagnostic.dll");
            if (System.IO.File.Exists(filePath))
            {
                LoadModule(filePath);
            }
            else
            {
                ApplicationDiagnostic.Trace(String.Format("Unable to find the diagnostic module ({0})", filePath));
            }
        }

        /// <summary>
        /// Load a custom module outside of the module list defined in the configuration file.
        /// </summary>
        public Lantedor.Workspace.Modules.IModule LoadModule(string filePath)
        {
            var module = m_moduleLoader.LoadModule(filePath);
            if (!IsConnected)
            {
                m_modulesToInitialize.Add(module);
            }
            else
            {
                m_moduleLoader.LoadModule(module);
            }
            return module;
        }

        /// <summary>
        /// Load any module that haven't been loaded yet and may be applicable to the proxy instance type.
        /// </summary>
        protected virtual void LoadModulesWhenConnected()
        {
            try
            {
                ApplicationDiagnostic.EnterScope("Loading workspace modules (after proxy is logged-on)");

                // Modules licenses now verified after the proxy connection
                var badModules = m_moduleLoader.GetUnlicensedModules();

                // Check if any module is unloaded
                foreach (var module in badModules)
                {
                    InitializeAndLoadModule(module);
                }

                // Load properly licensed modules as well.
                foreach (var module in m_moduleLoader.GetLicensedModules())
                {
                    if (module.Module.AssemblyLoaded || module.Module.IsValid)
                    {
                        InitializeAndLoadModule(module);
                    }
                }

                // Initialize any modules that were temporarily postponed.
                foreach (var module in m_modulesToInitialize)
                {
                    m_moduleLoader.LoadModule(module);
                }
                m_modulesToInitialize.Clear();
            }
            catch (Exception e)
            {
                Trace("An error occurs while loading workspace modules (after proxy is logged-on)", e);
            }
            finally
            {
                ApplicationDiagnostic.ExitScope();
                RaiseModulesLoaded();
            }
        }

        /// <summary>
        /// Called to load the options.
        /// </summary>
        protected override void LoadOptions()
        {
            base.LoadOptions();

            var config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            m_maxPageCount = config != null && config.Workspace != null ?
                config.Workspace.MaxTaskCount : 50;
        }

        /// <summary>
        /// Subscribes to the Windows' application to monitor user session changes.
        /// </summary>
        protected override void SubscribeApplication()
        {
            if (m_application != null)
            {
                m_application.Exit += OnApplicationExit;
            }
        }

        /// <summary>
        /// Unsubscribes from the Windows' application.
        /// </summary>
        protected override void UnsubscribeApplication()
        {
            if (m_application != null)
            {
                m_application.Exit -= OnApplicationExit;
            }
        }

        #endregion

        #region Private Methods

        void InitializeAuditTrailsFormatters()
        {
            if (Proxy.AuditTrailsManager != null)
            {
                foreach (IAuditFormatter formatter in Proxy.AuditTrailsManager.AuditFormatters)
                {
                    var workspaceFormatter = formatter as IWorkspaceAuditFormatter;
                    if (workspaceFormatter != null)
                    {
                        workspaceFormatter.Workspace = this;
                    }
                }
            }
        }

        static void InitializeSdkLogging()
        {
            DebugMethodHelper.RegisterDebugMethodAttribute(typeof(Lantedor.Sdk.Diagnostics.Logging.DebugMethodAttribute),
                new DebugMethodAttributeWrapper<Lantedor.Sdk.Diagnostics.Logging.DebugMethodAttribute>(
                    attribute => attribute.DisplayName, attribute => attribute.Description, attribute => attribute.IsHidden, attribute => attribute.IsSecured));
            DebugMethodHelper.RegisterUserCommandAttribute(typeof(Lantedor.Sdk.Diagnostics.Logging.UserCommandAttribute),
                new UserCommandAttributeWrapper<Lantedor.Sdk.Diagnostics.Logging.UserCommandAttribute>(attribute => attribute.Category));
        }

        void CleanupPrivilegesManager()
        {
            if (Privileges != null)
            {
                Privileges.Dispose();
            }
        }

        /// <summary>
        /// Displays the list of modules currently loaded
        /// </summary>
        [DebugMethod]
        [UserCommand("Workspace")]
        private string DisplayModules()
        {
            System.Text.StringBuilder desc = new System.Text.StringBuilder();

            desc.AppendLine(string.Format("Modules list ({0} items)", Modules.Count));
            if (Modules.Count > 0)
            {
                desc.AppendLine("-----------------------------------------------------------");
                int i = 1;
                foreach (Lantedor.Workspace.Modules.IModule module in Modules)
                {
                    desc.AppendLine(string.Format("{0}) {1}", i, module.Name));
                    i++;
                }
                desc.AppendLine("-----------------------------------------------------------");
            }
            return desc.ToString();
        }

        /// <summary>
        /// Displays all module types in a human-readable format, using AttributeInstanceCreationCollection
        /// </summary>
        [DebugMethod]
        [UserCommand("Workspace")]
        private string DisplayModulesTypes()
        {
            System.Text.StringBuilder desc = new System.Text.StringBuilder();

            foreach (Lantedor.Workspace.Modules.IModule module in Modules)
            {

                desc.AppendLine(module.Name);
                desc.AppendLine("-----------------------------------------------------------");
                var method = module.GetType().BaseType.GetMethod("DisplayModulesTypes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (method != null)
                {
                    desc.AppendLine(method.Invoke(module, null) as string);
                }
                else
                {
                    desc.AppendLine("Could not find DisplayModulesTypes() method in ModuleBase");
                }
                desc.AppendLine("-----------------------------------------------------------");
            }
            return desc.ToString();
        }


        void DisplayOptionsDialog(string selectedOptionExtensionName)
        {
            if (FeatureAvailabilityManager.IsSecurityCenterCompact)
            {
                return;
            }

            if (m_optionsDlg == null)
            {
                m_optionsDlg = new OptionsDlg();

                List<string> excludedSectionNames = null;
                if (!Proxy.SecurityManager.IsPrivilegeGranted(Privilege.ChangeSecurityDeskOptions))
                {
                    excludedSectionNames = new List<string>();

                    if (OptionsPermissionsSection.Current.AlwaysAllowPeripheralConfiguration)
                    {
                        excludedSectionNames.Add("Peripherals");
                    }
                }

                m_optionsDlg.Initialize(this, excludedSectionNames, selectedOptionExtensionName);
                m_optionsDlg.ImportingDone += OnOptionsDlgImportingDone;
            }

            m_optionsDlg.Owner = ActiveMonitor.Window;
            if (!string.IsNullOrEmpty(selectedOptionExtensionName))
            {
                m_optionsDlg.SetCurrentExtension(selectedOptionExtensionName);
            }
            m_optionsDlg.RefreshExtensions();

            // If the dialog is already visible, just activate it.
            if (m_optionsDlg.IsVisible)
            {
                m_optionsDlg.Activate();
            }
            else
            {
                m_optionsDlg.CenterInOwnerScreen();
                m_optionsDlg.ShowDialog();
            }
        }

        void DisposeOptionsDialog()
        {
            if (m_optionsDlg != null)
            {
                m_optionsDlg.Cancel();
                m_optionsDlg.Dispose();
                m_optionsDlg.ImportingDone -= OnOptionsDlgImportingDone;
                m_optionsDlg = null;
            }
        }

        /// <summary>
        /// Initializes and loads the specified module.
        /// </summary>
        protected void InitializeAndLoadModule(ModuleAssemblyDefinition module)
        {
            ApplicationDiagnostic.EnterScope("Assembly: " + module.AssemblyName);
            m_moduleLoader.InitializeModule(module);
            m_moduleLoader.LoadModule(module);
            ApplicationDiagnostic.ExitScope();
        }

        private void InitializeGNetServer()
        {
            // Initialize the G-Net Server
            ServiceHost host;
            try
            {
                this.m_gNetServer = new GNetServer();
                host = this.m_gNetServer.ServiceHost;
            }
            catch (Exception)
            {
                // Failed to start the G-Net Server. Use a default service host instead.
                host = new ServiceHost();
            }

            // Assign to the global ServiceHost instance
            if (host != null)
            {
                GlobalServiceHost.SetServiceHost(host);
            }
        }

        void InitializePrivilegesManager()
        {
            Privileges = new PrivilegesManager();
            Privileges.Initialize(Proxy);
        }

        void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.BeforeLoggedOn += OnProxyBeforeLoggedOn;
                Proxy.LoggedOn += OnProxyLoggedOn;
                Proxy.LoggedOff += OnProxyLoggedOff;
            }
        }

        /// <summary>
        /// Unsubscribe from the proxy events.
        /// </summary>
        void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.BeforeLoggedOn -= OnProxyBeforeLoggedOn;
                Proxy.LoggedOn -= OnProxyLoggedOn;
                Proxy.LoggedOff -= OnProxyLoggedOff;
            }
        }

        #endregion

        /// <summary>
        /// Glue class to transform proxy event to status change for the status provider service on Locator
        /// </summary>
        private sealed class ProxyConnectionStatusProvider : IProxyConnectionStatusProvider
        {
            #region Fields

            bool m_crashOnLogoff;
            IDatastoreProxy m_proxy;

            #endregion Fields

            #region Members

            /// <summary>
            /// Gets the source Information
            /// </summary>
            public EventSourceInformation Source { get; set; }

            #endregion Members

            #region Constructors

            /// <summary>
            /// Constructor for <see cref="ProxyConnectionStatusProvider"/>
            /// </summary>
            /// <param name="proxy"></param>
            public ProxyConnectionStatusProvider(IDatastoreProxy proxy)
            {
                m_proxy = proxy;
                if (m_proxy != null)
                {
                    m_proxy.LoggedOn += OnLoggedOn;
                    m_proxy.LoggedOff += OnLoggedOff;
                    m_proxy.LoggingOff += OnLoggingOff;
                }
            }

            #endregion Constructors

            public void Dispose()
            {
                if (m_proxy != null)
                {
                    m_proxy.LoggedOn -= OnLoggedOn;
                    m_proxy.LoggedOff -= OnLoggedOff;
                    m_proxy.LoggingOff -= OnLoggingOff;
                    m_proxy = null;
                }
            }

            #region Methods

            /// <summary>
            /// Event called when the proxy log off
            /// </summary>
            /// <param name="sender">event parameters</param>
            /// <param name="e">event parameters</param>
            private void OnLoggedOff(object sender, LoggedOffEventArgs e)
            {
                if (m_crashOnLogoff)
                {
                    InvokeProxyCommunicationFailed();
                }
            }

            /// <summary>
            /// Event called when the proxy log on
            /// </summary>
            /// <param name="sender">event parameters</param>
            /// <param name="e">event parameters</param>
            private void OnLoggedOn(object sender, LoggedOnEventArgs e)
            {
                if (m_crashOnLogoff)
                {
                    InvokeProxyCommunicationRecovered();
                }

                m_crashOnLogoff = true;
            }

            /// <summary>
            /// Event called when the proxy will log off
            /// </summary>
            /// <param name="sender">event parameters</param>
            /// <param name="e">event parameters</param>
            private void OnLoggingOff(object sender, LoggingOffEventArgs e)
            {
                m_crashOnLogoff = false;
            }

            public void ProviderConnected()
            {
                // We only need to send a ProxyLogon event in case we did crash ( see OnLoggedOn )
            }

            public void ProviderDisconnected()
            {
                // We only need to send a ProxyLogoff event in case we did crash ( see OnLoggedOff )
            }

            #region Notification methods

            void InvokeProxyCommunicationFailed()
            {
                var handler = ProxyCommunicationFailed;
                if (m_proxy != null && handler != null)
                    handler(this, new ProxyStatusEventArgs(m_proxy.ApplicationType, m_proxy.ApplicationGuid, Environment.MachineName));
            }

            void InvokeProxyCommunicationRecovered()
            {
                var handler = ProxyCommunicationRecovered;
                if (handler != null) handler(this, EventArgs.Empty);
            }

            /// <summary>
            /// <see cref="IProxyConnectionStatusProvider.ProxyCommunicationFailed"/>
            /// </summary>
            public event EventHandler<ProxyStatusEventArgs> ProxyCommunicationFailed;

            /// <summary>
            /// <see cref="IProxyConnectionStatusProvider.ProxyCommunicationRecovered"/>
            /// </summary>
            public event EventHandler ProxyCommunicationRecovered;

            event EventHandler<ProxyStatusEventArgs> IProxyConnectionStatusProvider.ProxyLoggedOff
            {
                add { }
                remove { }
            }

            event EventHandler<ProxyStatusEventArgs> IProxyConnectionStatusProvider.ProxyLoggedOn
            {
                add { }
                remove { }
            }
            #endregion Notification methods

            #endregion Methods
        }
    }
}
