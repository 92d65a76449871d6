/*
 * The shared WPF application base for the desktop clients and its persisted mode record.
 * PlatformApplication.Initialize runs a fixed chain: it reads the saved mode, lets the base
 * initialize, invokes every ModuleInitializer found in loaded platform assemblies, then applies
 * configuration, checks permissions and registers health monitoring. Once the workspace reports it
 * is initialized, Connect is queued on the dispatcher to show the log-on dialog. The mode is stored
 * as XML in the machine application-data folder through SetApplicationMode and read back by
 * RetrieveApplicationMode.
 */
namespace Lantedor.Platform.Windows.Data
{
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.HealthMonitoring;
    using Lantedor.HealthMonitoring.Providers;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Common.Interfaces.Tasks;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Windows.Data;
    using Lantedor.Synergis.Windows.Data.CommandLine;
    using Lantedor.Synergis.Windows.Data.Tasks;
    using Lantedor.Threading;
    using Lantedor.Utils;
    using Lantedor.Workspace.Tasks;
    
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Security;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Serialization;
    
    /// <summary>
    /// Base class of all Platform applications that supports a mode definition.
    /// </summary>
    public abstract class PlatformApplication : Lantedor.Workspace.WorkspaceApplication
    {
        #region Private fields

        // The file name where the information about the current ApplicationMode will be stored.
        private const string ApplicationModeFile = "ApplicationMode.xml";

        /// <summary>
        /// Created in Initialize only when health monitoring supports this application type; OnExit
        /// relies on it staying null otherwise.
        /// </summary>
        private LifecycleStatusProvider m_lifecycleStatusProvider;
        /// <summary>
        /// The same object that CreateCommandLineArguments hands to the base, so the mode lookup
        /// and the tracing read the values the base parsed into it.
        /// </summary>
        private DefaultCommandLineArguments m_parameters;
        /// <summary>
        /// Cache for Current, filled on first access.
        /// </summary>
        private static PlatformApplication s_current;
        /// <summary>
        /// Replaced in Initialize by the saved or default mode; SwitchMode changes this instance, or
        /// a copy of the shared default, before saving it.
        /// </summary>
        private PlatformApplicationMode m_mode = PlatformApplicationMode.Default;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformApplication"/> class.
        /// </summary>
        protected PlatformApplication()
        {
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the application type of the <see cref="PlatformApplication"/>.
        /// </summary>
        public abstract ApplicationType ApplicationType
        {
            get;
        }

        /// <summary>
        /// Gets the <see cref="PlatformApplication"/> instance.
        /// </summary>
        /// <remarks>
        /// If the application is not yet loaded, this instance will a null reference.
        /// </remarks>
        public static new PlatformApplication Current
        {
            get
            {
                // If the running application is not a PlatformApplication the cache stays null and
                // the cast is retried on the next access.
                if (s_current == null)
                    s_current = System.Windows.Application.Current as PlatformApplication;

                return s_current;
            }
        }

        /// <summary>
        /// Gets the current application mode.
        /// </summary>
        public PlatformApplicationMode Mode
        {
            get { return m_mode; }
        }

        /// <summary>
        /// Gets the passive proxy.
        /// </summary>
        public IDatastoreProxy Proxy
        {
            // Null whenever no workspace exists yet, so callers during early startup must expect a
            // null proxy.
            get { return this.Workspace != null ? this.Workspace.Proxy : null; }
        }

        /// <summary>
        /// Gets the current workspace.
        /// </summary>
        public new IWorkspace Workspace
        {
            get { return base.Workspace as IWorkspace; }
        }

        #endregion

        /// <summary>
        /// Called when an application starts.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // register a handler for all textboxes that selects the textbox content when it receives focus (during keyboard navigation)
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(TextBoxGotFocus));

            // The class handler is registered before the base startup runs, so every TextBox
            // created afterwards, in any window, gets the focus behaviour.
            base.OnStartup(e);
        }

        /// <summary>
        /// Occurs when an exception is not properly handled in the application domain.
        /// </summary>
        /// <param name="e">Encapsulates an exception thrown by an application.</param>
        protected override void OnAppDomainUnhandledException(UnhandledExceptionEventArgs e)
        {
            // Non-Exception objects thrown across the domain skip all logging here but still reach
            // the base handler.
            Exception exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                // Log the unhandled exception in the telnet console.
                TelnetDebugConsole.TraceError(exception.ToString());

                // Log the unhandled exception in the event viewer.
                if (exception is SecurityException || exception is UnauthorizedAccessException)
                    LoggerExtensions.TraceError(Lantedor.Diagnostics.Logging.Targets.EventLogTarget.Logger, exception, exception.Message);

                // Let the VS debugger break
                if (Debugger.IsAttached)
                    Debugger.Break();
            }

            // The base handler always runs, whatever was logged above.
            base.OnAppDomainUnhandledException(e);
        }

        /// <summary>
        /// Occurs when an exception is not properly handled in the dispatcher.
        /// </summary>
        protected override void OnDispatcherUnhandledException(System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only with a debugger attached is the exception written to the console and swallowed;
            // without one the base class decides what happens.
            if (Debugger.IsAttached)
            {
                Exception ex = e.Exception;
                Console.WriteLine(ex.Message + Environment.NewLine + ex.StackTrace);

                Debugger.Break();

                // Marking it handled keeps the dispatcher running after the break, so a debugging
                // session can continue past the fault.
                e.Handled = true;
            }
            else
            {
                base.OnDispatcherUnhandledException(e);
            }
        }

        /// <summary>
        /// Intercepts the end of the application.
        /// </summary>
        /// <param name="e">The arguments of the exit EventHandler. This parameter can be an instance of ExitEventArgs.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            // Ends the lifecycle report and closes the shared health-monitoring session only when
            // Initialize registered a provider.
            if (m_lifecycleStatusProvider != null)
            {
                m_lifecycleStatusProvider.InvokeEnd();
                HealthMonitoringSession.SingleInstance.Close();
            }

            base.OnExit(e);
        }

        /// <summary>
        /// Called when another instance of the application is started.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
            base.OnStartupNextInstance(e);

            // Check the command line and try to manage any parameters we know for other application instance.
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Receiving command line parameters from other instance ({0})", e.CommandLine);

            // The other instance's command line is parsed into a fresh arguments object, leaving
            // this instance's own Parameters untouched.
            DefaultCommandLineArguments arguments = new DefaultCommandLineArguments();
            CommandLine.Process(arguments, CommandLine.SplitArguments(e.CommandLine));

            if (string.IsNullOrEmpty(arguments.OpenTasks) == false)
            {
                string openTasks = arguments.OpenTasks;
                if (!string.IsNullOrEmpty(openTasks))
                {
                    // Tasks come as a comma-separated list of GUIDs; for "A,B" each entry is
                    // handled in turn, and entries that do not parse as a GUID are skipped
                    // silently.
                    string[] openTaskSplitted = openTasks.Split(',');
                    foreach (string taskToUnsplit in openTaskSplitted)
                    {
                        Guid taskGuid;
                        if (Guid.TryParse(taskToUnsplit, out taskGuid))
                        {
                            // A GUID known as a task descriptor is run through its task extension;
                            // only GUIDs with no descriptor are tried as commands below.
                            ITaskDescriptor task = TaskProvider.GetTaskDescriptor(taskGuid);
                            if (task != null)
                            {
                                ITaskExtension extension = Workspace.TaskExtensions.GetChild(taskGuid);
                                // A descriptor whose extension is missing or cannot execute is
                                // simply ignored and is not tried as a command.
                                if (extension != null && extension.CanExecute)
                                {
                                    try
                                    {
                                        extension.Execute(task.Name);
                                    }
                                    catch (Exception exception)
                                    {
                                        // The failure is traced per task, so the remaining GUIDs
                                        // in the list are still processed.
                                        Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace(String.Format("Unable to create the command line task ({0})", taskGuid), exception);
                                    }
                                }
                            }
                            else if (Workspace.CommandManager.Commands.ContainsKey(taskGuid))
                            {
                                // Reached only for GUIDs that have no task descriptor but match a
                                // registered command.
                                Workspace.CommandManager.ExecuteCommand(taskGuid);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the workspace has been initialized.
        /// </summary>
        protected override void OnWorkspaceInitialized(object sender, Lantedor.Workspace.InitializedEventArgs e)
        {
            base.OnWorkspaceInitialized(sender, e);

            // BeginInvoke queues Connect instead of calling it, so the log-on dialog appears only
            // after this handler and the rest of the initialization notification have returned.
            this.Dispatcher.BeginInvoke(new Action(this.Connect));
        }

        /// <summary>
        /// Initializes everything we need from the application.
        /// </summary>
        public override void Initialize()
        {
            // Set current directory of the application to the install location.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);

            // Set the loading status text.
            m_loadingStatusText = TLanguage.GetString(632);

            // Give a name to the main thread so that it can easily be identified.
            Thread.CurrentThread.Name = "Main thread";

            // Create the thread diagnostic session.
            ThreadDiagnostic.CreateSession();

            // Initialize our application mode
            m_mode = RetrieveApplicationMode();
            // The mode is read before base.Initialize so that the branding flag is already set
            // while the base builds the workspace.
            Lantedor.Synergis.Windows.Data.Application.Branding.UseBranding = m_mode.UseBranding;

            // The steps below use Workspace and Proxy, which are expected to be available only
            // after the base initialization.
            base.Initialize();

            // Module initializers receive the workspace as it stands at this point.
            InvokeModuleInitializers();

            // Frame rate and render mode are process-wide settings, applied here after the modules
            // have been initialized.
            ApplySpecificConfigurations();

            // A failed permission check only shows a message; initialization carries on
            // regardless.
            ValidateUserPermissions();

            // Receives the proxy as it is at this point.
            AudioHelper.Initialize(Proxy);

            // Proxy.ApplicationGuid is dereferenced here, so this branch needs a proxy whenever
            // health monitoring supports the application type.
            if (HealthMonitoringContext.IsSupported(ApplicationType))
            {
                m_lifecycleStatusProvider = new LifecycleStatusProvider(Proxy.ApplicationGuid, ApplicationType);
                HealthMonitoringSession.SingleInstance.Register(m_lifecycleStatusProvider);
            }

            // Either full-screen switch turns on multiple-monitor mode for the workspace.
            if (Parameters.Fullscreen == true || Parameters.ForceFullscreen == true)
            {
                Workspace.IsMultipleMonitor = true;
            }
        }

        /// <summary>
        /// Connects the user to the server.
        /// </summary>
        protected virtual void Connect()
        {
            // No log-on is attempted when the arguments are not the DefaultCommandLineArguments
            // type.
            DefaultCommandLineArguments arguments = Parameters as DefaultCommandLineArguments;
            if (arguments != null)
            {
                // The directory connection is built from the parsed command-line values, for
                // example directory and user name, and passed on to the log-on dialog.
                IDirectoryConnection directoryConnection = arguments.CreateDirectoryConnection();

                IDirectoryService directoryService = Workspace.Services.Get<IDirectoryService>();
                if (directoryService != null)
                {
                    // Without a registered directory service nothing is shown and the user stays
                    // disconnected.
                    directoryService.ShowLogIn(directoryConnection);
                }
            }
        }

        /// <summary>
        /// Creates the command line arguments.
        /// </summary>
        protected override Lantedor.Windows.Data.CommandLine.DefaultCommandLineArguments CreateCommandLineArguments()
        {
            // Keeps a typed reference to the arguments the base will fill, so later members can
            // read AppMode, Mode and the connection values.
            m_parameters = new DefaultCommandLineArguments();
            return m_parameters;
        }

        /// <summary>
        /// Initializes the application appearance.
        /// </summary>
        protected override void InitializeApplicationSkin()
        {
            // Initializes the application skin
            Lantedor.Themes.AppearanceManager.InitializeLabels(
                TLanguage.GetString(3439), 
                TLanguage.GetString(3441), 
                TLanguage.GetString(4473), 
                TLanguage.GetString(4474), 
                TLanguage.GetString(4475), 
                TLanguage.GetString(4476), 
                TLanguage.GetString(773), 
                TLanguage.GetString(3555),
                TLanguage.GetString(6913),
                TLanguage.GetString(4337));

            // The labels are handed to the appearance manager before the base skin initialization
            // runs.
            base.InitializeApplicationSkin();

            // One look-and-feel manager is shared by every Windows Forms control type below, so
            // all of them draw with the same skin manager.
            var factory = new Lantedor.Sentinel.Resources.LooknFeelManager();
            Lantedor.Windows.Forms.StormForm.LooknFeelManager = factory;
            Lantedor.Windows.Forms.StormBorderlessForm.LooknFeelManager = factory;
            Lantedor.Windows.Forms.Controls.StormButtonSkinManager.SetSkinManager(factory.SkinManager);
            Lantedor.Windows.Forms.Controls.StormSplitContainer.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormPanel.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormTextBox.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormTrackBar.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormRadioButton.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormCheckBox.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormIPTextBox.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormComboStrip.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.Segment.SetSkinManager(factory.SkinManager);
            Lantedor.Windows.Forms.Controls.MenuSegmentHeader.SkinManager = factory.SkinManager;
            Lantedor.Windows.Forms.Controls.StormGroupBox.SkinManager = factory.SkinManager;
            // Every tool strip in the process uses this renderer from now on.
            System.Windows.Forms.ToolStripManager.Renderer = new Lantedor.Drawing.Renderers.StormBaseRenderer();

            // Templates are loaded after the skins are set, first the controls library's
            // templates, then this assembly's own set.
            Lantedor.Windows.Controls.Templates.TemplatesLoader.LoadTemplates();

            // Load all templates.
            Lantedor.Platform.Windows.Data.Templates.TemplatesLoader.LoadTemplates();

        }

        /// <summary>
        /// Tab held down when focus arrives means keyboard navigation, so the whole text is
        /// selected; focus by mouse or code clears the selection length instead.
        /// </summary>
        private void TextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // Check if the user is using the keyboard to navigate  (pressed tab).
            bool useKeyboard = Keyboard.IsKeyDown(Key.Tab);

            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                // The selection length is cleared, not the caret moved, so a click keeps its caret
                // position.
                if (useKeyboard)
                {
                    // Select user input.
                    textBox.SelectAll();
                }
                else
                {
                    // remove selection
                    textBox.SelectionLength = 0;
                }
            }
        }

        /// <summary>
        /// Sets the several modules initializers using introspection.
        /// </summary>
        private void InvokeModuleInitializers()
        {
            // The timing covers the whole scan and is traced even when an initializer throws.
            Stopwatch timer = new Stopwatch();
            timer.Start();

            try
            {

                // Only assemblies already loaded into the domain are scanned; an assembly that
                // loads later has its ModuleInitializer never called.
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // The filter is a name prefix, so every assembly whose full name starts with
                    // "Lantedor.Platform" is scanned.
                    if (assembly.FullName.StartsWith("Lantedor.Platform"))
                    {
                        // Types are read through SafeGetTypes rather than GetTypes directly.
                        IList<Type> types = assembly.SafeGetTypes();

                        foreach (Type t in types)
                        {
                            // Matching is by simple type name only, so a ModuleInitializer in any
                            // namespace of a matching assembly qualifies.
                            if (t.Name == "ModuleInitializer")
                            {
                                // Only a public Initialize taking exactly one IWorkspace is found;
                                // other overloads or non-public methods are ignored.
                                MethodInfo method = t.GetMethod("Initialize", new Type[] { typeof(IWorkspace) });
                                if (method != null)
                                {
                                    // The null target means the method must be static; an
                                    // exception from any initializer ends the whole scan, and
                                    // later assemblies are skipped.
                                    method.Invoke(null, new object[] { Workspace });
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Unable to load templates in Lantedor.Platform.Windows.Controls", ex);
            }

            timer.Stop();
            long timeTaken = timer.ElapsedMilliseconds;
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace(string.Format("Calling ModuleInitializers took {0} ms", timeTaken));
        }

        /// <summary>
        /// Called when a single instance has been checked.
        /// </summary>
        protected override bool OnSingleInstanceCheckFailed()
        {
            // The process name plus ".exe" is inserted into both the title and the message.
            string instancecaption = string.Format("{0}.exe", Process.GetCurrentProcess().ProcessName);
            string title = string.Format(TLanguage.GetString(4213), instancecaption);

            string message = string.Format(TLanguage.GetString(4219), instancecaption);

            // The dialog offers only an OK button.
            MessageBoxResult result = MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);

            // Returns false when the user confirms with OK and true for any other dialog result.
            return result != MessageBoxResult.OK;
        }

        /// <summary>
        /// After the base parses the arguments, an optional language argument overrides the
        /// resource language.
        /// </summary>
        protected override void ParseCommandLineParmeters()
        {
            base.ParseCommandLineParmeters();

            string language = Parameters.Language;

            if (!String.IsNullOrEmpty(language))
            {
                try
                {
                    // A culture name the runtime does not know throws CultureNotFoundException; it
                    // is traced and the default language remains, while any other exception
                    // propagates.
                    CultureInfo cultureInfo = new CultureInfo(language);
                    TBaseResource.OverrideLanguage(cultureInfo);
                }
                catch (CultureNotFoundException ex)
                {
                    Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Unable to override application's language", ex);
                }
            }
        }

        /// <summary>
        /// Sets the application mode.
        /// </summary>
        /// <param name="mode">The mode.</param>
        /// <returns>true when the mode was saved.</returns>
        public virtual bool SetApplicationMode(PlatformApplicationMode mode)
        {
            try
            {
                // The file lives in the machine-wide application data folder, so one saved mode
                // applies to every user of the machine.
                string fullFilePath = Path.Combine(Lantedor.Synergis.Common.Config.Define.Product.MachineApplicationData, ApplicationModeFile);

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                // Mapping the empty prefix to the empty namespace stops the serializer from
                // writing its xsi and xsd namespace declarations.
                ns.Add("", "");

                XmlWriterSettings writerSettings = new XmlWriterSettings();
                // With the declaration omitted and indentation on, the default mode is written as
                // ApplicationMode containing UseBranding false and Mode Normal.
                writerSettings.OmitXmlDeclaration = true;
                writerSettings.Indent = true;

                // StreamWriter overwrites any existing file; a missing folder or denied access
                // throws and is reported as false below.
                using (StreamWriter streamWriter = new StreamWriter(fullFilePath))
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(streamWriter, writerSettings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(PlatformApplicationMode));
                        serializer.Serialize(xmlWriter, mode, ns);
                    }
                }
            }
            catch (Exception ex)
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Error occured while setting the ApplicationMode", ex);
                // Every failure, whether I/O or serialization, is traced and reported only as
                // false; nothing is rethrown.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retreives the application mode if defined, returns default if not found.
        /// </summary>
        /// <returns>The application mode.</returns>
        protected virtual PlatformApplicationMode RetrieveApplicationMode()
        {
            // Starts as the shared default instance, which is also what every failure path
            // returns.
            PlatformApplicationMode mode = PlatformApplicationMode.Default;

            try
            {
                string fullFilePath = Path.Combine(Lantedor.Synergis.Common.Config.Define.Product.MachineApplicationData, ApplicationModeFile);

                // A missing file is created with the default mode; whether that write succeeds
                // does not change the value returned.
                if (File.Exists(fullFilePath))
                {
                    using (StreamReader streamReader = new StreamReader(fullFilePath))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(PlatformApplicationMode));
                        mode = serializer.Deserialize(streamReader) as PlatformApplicationMode;
                    }
                }
                else
                {
                    // Set default
                    SetApplicationMode(PlatformApplicationMode.Default);
                }

                // A file whose root deserializes to a different type gives null through the "as"
                // cast and falls back to the default.
                if (mode == null)
                {
                    mode = PlatformApplicationMode.Default;
                }

                // Correct the mode if there is a mode passed as a parameter.
                if (!string.IsNullOrEmpty(m_parameters.AppMode))
                {
                    // A mode given on the command line replaces the saved Mode value but keeps the
                    // saved UseBranding flag; a null m_parameters throws here and the catch
                    // returns the default.
                    if (object.ReferenceEquals(mode, PlatformApplicationMode.Default))
                    {
                        mode = new PlatformApplicationMode();
                    }
                    mode.Mode = m_parameters.Mode;
                }
            }
            catch (Exception ex)
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Error occured while retrieving the ApplicationMode", ex);
                // Malformed XML, unreadable files or the exceptions above all end with the default
                // mode.
                mode = PlatformApplicationMode.Default;
            }

            return mode;
        }

        /// <summary>
        /// Traces all the command line parameters
        /// </summary>
        protected override void TraceCommandLineParameters()
        {
            // Writes the connection-related values from the same arguments object the base filled.
            base.TraceCommandLineParameters();

            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("AutoConnect = {0}", m_parameters.AutoConnect);
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Directory = {0}", m_parameters.Directory);
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Username = {0}", m_parameters.Username);
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("SupervisorName = {0}", m_parameters.SupervisorName);
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("UseWindowsAuthentication = {0}", m_parameters.UseWindowsAuthentication);
        }

        /// <summary>
        /// Applies configuration values for this application.
        /// </summary>
        private static void ApplySpecificConfigurations()
        {
            // Nothing is applied when the current configuration is not a UI configuration.
            UiApplicationConfigurationBase configuration = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (configuration != null)
            {
                // The frame rate is changed only when a value is configured; otherwise the helper
                // keeps its own setting.
                if (configuration.Animations.DesiredFrameRate.HasValue)
                {
                    Lantedor.Windows.Data.FrameRateHelper.DesiredFrameRate = configuration.Animations.DesiredFrameRate;
                }

                if (configuration.Presentation.DisableHardwareAcceleration)
                {
                    // Switches the whole process to software rendering, not only the windows
                    // created from now on.
                    RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
                }
            }
        }

        /// <summary>
        /// Creates a dummy service channel
        /// </summary>
        /// <returns>true when the creation was successful</returns>
        private bool CanCreateDummyProxyService()
        {
            try
            {
                var portal = Lantedor.ServiceModel.Publishing.Core.GlobalServiceHost.ServicePortal;
                // The proxy is only created to prove that it can be; the result is discarded.
                portal.CreateServiceProxy<Lantedor.ServiceModel.ServiceInterfaces.ILantedorService>("DummyService");
                return true;
            }
            catch (Exception ex)
            {
                Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.Trace("Unable to create a dummy proxy service", ex);
            }
            // Reached only through the catch, after the failure has been traced.
            return false;
        }

        /// <summary>
        /// Validates the permissions of the current users. If a service proxy cannot be created, a message tells the user that write access to the machine key folder is required.
        /// </summary>
        protected virtual void ValidateUserPermissions()
        {
            // The check relies entirely on creating the test proxy; any failure there produces the
            // message below.
            if (!CanCreateDummyProxyService())
            {
                // The user doesn't have write access to the machine key folder.
                string specialFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // The folder path shown to the user is built from the common application data
                // folder plus the key-store subpath.
                string permissionError = string.Format(TLanguage.GetString(10365), System.IO.Path.Combine(specialFolder, @"Microsoft\Crypto\RSA\MachineKeys"));
                Lantedor.Windows.Controls.EmoMessageBox.Show(permissionError, string.Empty, TLanguage.GetString(2322), string.Empty,
                    Lantedor.Windows.Controls.EmoMessageBoxImage.Error, Lantedor.Windows.Controls.EmoMessageBoxInput.None, null);
            }
        }

        /// <summary>
        /// Changes the in-memory mode, then persists the whole record; the change stays in memory
        /// even when saving returns false.
        /// </summary>
        public virtual bool SwitchMode(ApplicationMode mode)
        {
            if (object.ReferenceEquals(m_mode, PlatformApplicationMode.Default))
            {
                m_mode = new PlatformApplicationMode { UseBranding = m_mode.UseBranding, Mode = m_mode.Mode };
            }
            m_mode.Mode = mode;
            return SetApplicationMode(m_mode);
        }
    }

    /// <summary>
    /// Defines the application mode for the platform applications.
    /// </summary>
    [XmlRoot("ApplicationMode")]
    public sealed class PlatformApplicationMode
    {
        /// <summary>
        /// Written and read as the UseBranding element under the ApplicationMode root.
        /// </summary>
        [XmlElement("UseBranding")]
        public bool UseBranding { get; set; }

        /// <summary>
        /// Serialized by enum member name as the Mode element.
        /// </summary>
        [XmlElement("Mode")]
        public ApplicationMode Mode { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; its values (no branding,
        /// Normal mode) are also those of the shared Default instance.
        /// </summary>
        public PlatformApplicationMode()
        {
            UseBranding = false;
            Mode = ApplicationMode.Normal;
        }

        /// <summary>
        /// Returns a string representation of this object.
        /// </summary>
        /// <returns>The type name and the mode.</returns>
        public override string ToString()
        {
            Type t = GetType();
            return String.Format("{0} : {1}", t.Name, Mode);
        }

        /// <summary>
        /// Default PlatformApplicationMode applicatio mode.
        /// </summary>
        public static readonly PlatformApplicationMode Default =
            new PlatformApplicationMode();
    }
}
