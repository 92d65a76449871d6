// Stand-in for the workspace host's application base (the host framework is not here; a WPF application, which does
// not run under Mono): starts a client application: reads its command line, checks that it runs once (a named mutex
// per application; a second start hands its command line to the running one over a named pipe), sets up its skin and
// creates its workspace.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Utils;
using Lantedor.Windows.Data.CommandLine;

namespace Lantedor.Workspace
{
    public abstract class WorkspaceApplication : System.Windows.Application
    {
        Mutex m_singleInstance;

        /// <summary>
        /// The text the splash screen shows while the application loads.
        /// </summary>
        protected string m_loadingStatusText;

        protected WorkspaceApplication()
        {
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => OnAppDomainUnhandledException(e);
            DispatcherUnhandledException += (sender, e) => OnDispatcherUnhandledException(e);
        }

        /// <summary>
        /// The workspace of the application, once Initialize created it.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// The parsed command line.
        /// </summary>
        public DefaultCommandLineArguments Parameters { get; private set; }

        /// <summary>
        /// The command line arguments the application was started with.
        /// </summary>
        protected string[] CommandLineArguments { get; private set; } = new string[0];

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            CommandLineArguments = e.Args;
            Parameters = CreateCommandLineArguments();
            ParseCommandLineParmeters();
            TraceCommandLineParameters();

            bool createdNew;
            string name = "Lantedor." + GetType().FullName;
            m_singleInstance = new Mutex(true, name, out createdNew);
            name += "." + System.Diagnostics.Process.GetCurrentProcess().SessionId;
            if (!createdNew && !OnSingleInstanceCheckFailed())
            {
                SingleInstancePipe.Send(name, CommandLineArguments, 5000);
                Shutdown();
                return;
            }
            if (createdNew)
            {
                SingleInstancePipe.Listen(name, commandLine => Dispatcher.BeginInvoke(new Action(() => OnStartupNextInstance(new StartupNextInstanceEventArgs(commandLine)))));
            }

            InitializeApplicationSkin();
            Initialize();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            m_singleInstance?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Creates the workspace, follows its initialization and initializes it.
        /// </summary>
        public virtual void Initialize()
        {
            Workspace = CreateWorkspace();
            Workspace.Initialized += OnWorkspaceInitialized;
            (Workspace as Workspace)?.Initialize();
        }

        /// <summary>
        /// Creates the workspace of the application.
        /// </summary>
        protected abstract IWorkspace CreateWorkspace();

        protected virtual void OnWorkspaceInitialized(object sender, InitializedEventArgs e)
        {
        }

        /// <summary>
        /// Called when another instance of the application is started.
        /// </summary>
        protected virtual void OnStartupNextInstance(StartupNextInstanceEventArgs e)
        {
        }

        protected virtual DefaultCommandLineArguments CreateCommandLineArguments()
        {
            return new DefaultCommandLineArguments();
        }

        protected virtual void ParseCommandLineParmeters()
        {
            Parameters.Parse(CommandLineArguments);
        }

        protected virtual void TraceCommandLineParameters()
        {
            Lantedor.Windows.Data.Diagnostics.ApplicationDiagnostic.TraceFormat("Command line = {0}", string.Join(" ", CommandLineArguments));
        }

        protected virtual void InitializeApplicationSkin()
        {
        }

        /// <summary>
        /// Called when the application already runs; returns whether this instance goes on starting.
        /// </summary>
        protected virtual bool OnSingleInstanceCheckFailed()
        {
            return false;
        }

        protected virtual void OnAppDomainUnhandledException(UnhandledExceptionEventArgs e)
        {
        }

        protected virtual void OnDispatcherUnhandledException(DispatcherUnhandledExceptionEventArgs e)
        {
        }
    }
}
