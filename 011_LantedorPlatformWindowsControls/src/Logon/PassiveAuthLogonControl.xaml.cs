/*
 * Runs a passive sign-in: once a directory and a domain have both been supplied and the control
 * becomes visible, it hosts a web browser that loads the identity page at Domain. It takes the
 * serialized token returned by the sign-in and logs on to the directory endpoint with it.
 * Initialize must run first to supply the directory service, workspace and hosting logon control.
 * CurrentState selects which panel the markup shows, and browser events and sign-in outcomes move
 * it between Loading, Browser, Connection, Error and Unknown. One CancellationTokenSource is
 * shared by the wait, the sign-in and the logon, and it is replaced after each cancellation so a
 * later attempt starts with a fresh token.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

using Lantedor.Concurrency.Tasks;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Platform.Security.Authentication.Implicit;
using Lantedor.Platform.WebBrowser;
using Lantedor.Platform.WebBrowser.Wpf;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Threading.Tasks;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;

namespace Lantedor.Platform.Windows.Controls.Logon
{
    /// <summary>
    /// A logon control for handling passive authentication where an off-screen browser is used to sign the user in.
    /// </summary>
    public partial class PassiveAuthLogonControl : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Dependency property that represents the current control state.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register(
            nameof(CurrentState),
            typeof(State),
            typeof(PassiveAuthLogonControl),
            new UIPropertyMetadata(State.Unknown));

        /// <summary>
        /// Dependency property that represents the target directory server to connect to.
        /// </summary>
        public static readonly DependencyProperty DirectoryHostNameProperty = DependencyProperty.Register(
            "DirectoryHostName",
            typeof(string),
            typeof(PassiveAuthLogonControl),
            new UIPropertyMetadata("localhost"));

        /// <summary>
        /// Dependency property that represents the error message.
        /// </summary>
        public static readonly DependencyProperty ErrorMessageProperty = DependencyProperty.Register(
            nameof(ErrorMessage),
            typeof(string),
            typeof(PassiveAuthLogonControl),
            new PropertyMetadata());

        /// <summary>
        /// Dependency property that represents a message to state target directory server to connect to.
        /// </summary>
        public static readonly DependencyProperty TargetDirectoryProperty = DependencyProperty.Register(
            nameof(TargetDirectory),
            typeof(string),
            typeof(PassiveAuthLogonControl),
            new PropertyMetadata());

        /// <summary>
        /// Dependency property for whether the resources are loaded in the browser.
        /// </summary>
        public static readonly DependencyProperty IsLoadingResourcesProperty = DependencyProperty.Register(
            nameof(IsLoadingResources),
            typeof(bool),
            typeof(PassiveAuthLogonControl),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Dependency property that represents the URI of the resource being loaded in the browser.
        /// </summary>
        public static readonly DependencyProperty LoadedResourceProperty = DependencyProperty.Register(
            nameof(LoadedResource),
            typeof(string),
            typeof(PassiveAuthLogonControl),
            new UIPropertyMetadata(string.Empty));
        #endregion

        /// <summary>
        /// Set by the Directory setter only when a host name is present; nothing here resets it, so
        /// once set, every later wait for a directory completes at once.
        /// </summary>
        private readonly AsyncManualResetEvent m_directoryChanged = new AsyncManualResetEvent(false);
        /// <summary>
        /// Set on every Domain assignment, including null; like the directory signal, it stays set
        /// once raised.
        /// </summary>
        private readonly AsyncManualResetEvent m_domainChanged = new AsyncManualResetEvent(false);
        /// <summary>
        /// Created lazily by InitializeBrowser and reused by every later attempt, so its event
        /// handlers are attached only once.
        /// </summary>
        private WpfWebBrowserControl m_browser;
        /// <summary>
        /// Shared by the pre-sign-in wait, the sign-in and the directory logon. It is replaced
        /// rather than reset after cancellation, and the Token property is read at each use so the
        /// current source is always the one used.
        /// </summary>
        private CancellationTokenSource m_cancellationTokenSource = new CancellationTokenSource();
        private DirectoryCapabilities m_directory;
        private IDirectoryService m_directoryService;
        private Uri m_domain;
        /// <summary>
        /// Used for the idle-mode input detection service and for the Login options.
        /// </summary>
        private Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;
        /// <summary>
        /// Hidden when the directory service resumes from idle mode instead of logging on again.
        /// </summary>
        private LogonControlBase m_logonControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="PassiveAuthLogonControl"/> class.
        /// </summary>
        public PassiveAuthLogonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Event raised when the user cancels the logon process.
        /// </summary>
        public event EventHandler<EventArgs> Canceled;

        /// <summary>
        /// States of the control.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// The markup shows the waiting panel for Loading, the browser host for Browser, the
            /// Cancel button for Connection, and the error panel with retry and back for Error;
            /// Unknown, the default, matches none of these.
            /// </summary>
            Loading,
            Browser,
            Connection,
            Error,
            Unknown,
        }

        /// <summary>
        /// Dependency property that represents the current control state.
        /// </summary>
        public State CurrentState
        {
            get { return (State)GetValue(CurrentStateProperty); }
            set { SetValue(CurrentStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the target directory server to connect to.
        /// </summary>
        public DirectoryCapabilities Directory
        {
            get { return m_directory; }
            set
            {
                m_directory = value;

                // The host name is lower-cased before it reaches the error panel's
                // DirectoryHostName binding; a null directory or null host name leaves both the
                // shown name and the directory signal unchanged.
                var directoryHostName = m_directory?.DirectoryHostName?.ToLower();
                if (directoryHostName != null)
                {
                    // DirectoryHostName has no CLR wrapper, so it is written through SetValue and
                    // read only by the markup binding.
                    SetValue(DirectoryHostNameProperty, directoryHostName);
                    m_directoryChanged.Set();
                }

                // Any status other than Negotiation, including a null directory, cancels the
                // running attempt and raises Canceled.
                if (m_directory?.Status != DirectoryConnectionStatus.Negotiation)
                {
                    //  If we're switching servers then we want to cancel the pending requests so we can navigate to the new url
                    PerformCancellation();
                }
            }
        }

        /// <summary>
        /// Gets or sets a message stating the target directory server.
        /// </summary>
        public string TargetDirectory
        {
            get { return (string)GetValue(TargetDirectoryProperty); }
            set { SetValue(TargetDirectoryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the domain of the server to connect to.
        /// </summary>
        public Uri Domain
        {
            get { return m_domain; }
            set
            {
                m_domain = value;
                // Raised on every assignment, so a null Domain also releases the wait in
                // PerformPassiveAuthentication.
                m_domainChanged.Set();
            }
        }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the resources are loaded in the browser.
        /// </summary>
        public bool IsLoadingResources
        {
            get { return (bool)GetValue(IsLoadingResourcesProperty); }
            private set { SetValue(IsLoadingResourcesProperty, value); }
        }

        /// <summary>
        /// Gets the URI of the resource being loaded in the browser.
        /// </summary>
        public string LoadedResource
        {
            get { return (string)GetValue(LoadedResourceProperty); }
            // Keeps at most the first 100 characters: a 250-character request URI is stored as
            // characters 0 to 99, while a 40-character one is stored whole.
            private set { SetValue(LoadedResourceProperty, value.Substring(0, Math.Min(value.Length, 100))); }
        }

        /// <summary>
        /// Cancel button clicked event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void OnButtonBackClick(object sender, RoutedEventArgs e)
        {
            // Shared by the Cancel button shown in the Connection state and the Back button in the
            // error panel.
            PerformCancellation();
        }

        private async void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible starts an attempt; hiding the control cancels nothing, but it
            // stops the retry loop after the current pass.
            if (IsVisible)
            {
                await PerformPassiveAuthentication();
            }
        }

        private async void OnPageLoaded(object sender, EventArgs<Uri> e)
        {
            // The event may arrive off the UI thread, so the handler switches to the dispatcher
            // before touching dependency properties.
            await TaskEx.SwitchToThread(Dispatcher);
            // Only the load of the Domain page itself, compared by Uri equality, reveals the
            // browser; until then the Loading state stays.
            if (e.Data == Domain)
            {
                CurrentState = State.Browser;
            }
        }

        /// <summary>
        /// Retry sign-in button clicked event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The arguments.</param>
        private void OnRetrySignInClick(object sender, RoutedEventArgs e)
        {
            // Only asks the directory service to cancel its logon; the control's state and token
            // source are left as they are here.
            m_directoryService.CancelLogOn();
        }

        /// <summary>
        /// Initialize this control with a directory service and a parent window.
        /// </summary>
        /// <param name="service">Directory service.</param>
        /// <param name="workspace">Parent workspace.</param>
        /// <param name="logonWindow">Logon control hosting this control.</param>
        public void Initialize(IDirectoryService service, Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, LogonControlBase logonWindow)
        {
            m_directoryService = service;
            m_workspace = workspace;
            m_logonControl = logonWindow;

            // Starts with the loading indication and shows the domain as the current resource; if
            // Domain is still null, the shown resource is empty.
            IsLoadingResources = true;
            LoadedResource = Domain?.ToString() ?? string.Empty;
        }

        private async Task InitializeBrowser()
        {
            // Create browser control
            if (m_browser != null)
                return;

            // The browser engine must finish initializing before a control can be created from it.
            await WebBrowserEngine.FinishInitializingAsync();
            m_browser = WebBrowserEngine.CreateWpfBrowserControl();
            // Each handler below switches to the dispatcher before setting dependency properties,
            // since these events may be raised off the UI thread.
            m_browser.RequestStarted += async (sender, args) =>
                {
                    await TaskEx.SwitchToThread(Dispatcher);
                    IsLoadingResources = true;
                    // Every new request becomes the shown resource, truncated by the
                    // LoadedResource setter.
                    LoadedResource = args.Request.RequestUri.ToString();
                };
            m_browser.UntrustedCertificate += async (sender, args) =>
                {
                    await TaskEx.SwitchToThread(Dispatcher);
                    // A certificate problem goes straight to the error panel, with the target line
                    // hidden because TargetDirectory is emptied.
                    ErrorMessage = TLanguage.GetString(13499);
                    TargetDirectory = "";
                    CurrentState = State.Error;
                };
            m_browser.RequestFinished += async (sender, args) =>
                {
                    await TaskEx.SwitchToThread(Dispatcher);
                    // Refocusing after every finished request keeps input going to the page as it
                    // navigates.
                    m_browser.Focus();
                    IsLoadingResources = false;
                    LoadedResource = string.Empty;
                };
            m_browser.RequestError += async (sender, args) =>
                {
                    await TaskEx.SwitchToThread(Dispatcher);
                    ErrorMessage = TLanguage.GetString(196);
                    TargetDirectory = "";
                    CurrentState = State.Error;
                    IsLoadingResources = false;
                    LoadedResource = string.Empty;
                    // A request with no content gets a longer message: the generic error text
                    // followed by ": " and a second text, a target line naming the request's host,
                    // and an entry in the login logger.
                    if (args.Request.Content == null)
                    {
                        m_directoryService.Proxy.Login.Logger.TraceError("No http response. Please verify the ADFS configurations.");
                        ErrorMessage +=  ": " + TLanguage.GetString(14316);
                        TargetDirectory = $"{TLanguage.GetString(394)}: {args.Request.RequestUri.Host}";
                    }
                };
            // The browser goes into the content control that the markup shows only in the Browser
            // state.
            m_browserContentControl.Content = m_browser;

            // We need the browser to have focus so that it receives mouse, keyboard events...
            m_browser.Focusable = true;
        }

        /// <summary>
        /// Creates a passive authentication client using the provided browser.
        /// </summary>
        /// <param name="browser">A web browser.</param>
        /// <returns>The client.</returns>
        private PassiveAuthClient InitializePassiveClient(WpfWebBrowserControl browser)
        {
            // The role endpoint is taken from the current Directory; a null Directory passes null
            // to the parser.
            var roleEndPoint = Network.EndPointHelper.ParseEndpoint(Directory?.DirectoryEndpoint);
            var client = new PassiveAuthClient(browser, roleEndPoint);
            return client;
        }

        /// <summary>
        /// Cancels the logon process and allows the process to be created again.
        /// </summary>
        private void PerformCancellation()
        {
            // Cancel logon process...
            m_cancellationTokenSource.Cancel();

            // Reset the cts token to allow another logon...
            var previous = m_cancellationTokenSource;
            // The replacement is installed before the old source is disposed, so callbacks run by
            // Cancel have already finished, and any later read of the field gets a live token.
            m_cancellationTokenSource = new CancellationTokenSource();
            previous.Dispose();

            // Canceled is raised on every cancellation, including the one triggered by the
            // Directory setter, not only from the buttons.
            Canceled?.Invoke(this, EventArgs.Empty);

            // Reset state...
            CurrentState = State.Unknown;
        }

        private async Task PerformPassiveAuthentication()
        {
            // Initialize must have run before the control becomes visible; otherwise the attempt
            // throws here.
            if (m_directoryService == null)
            {
                throw new InvalidOperationException("The control should be initialized");
            }

            bool isCanceled = false;
            // The registration records a cancellation that arrives during the wait, so an attempt
            // canceled before both signals arrive returns without touching the browser; the
            // registration is removed once the wait ends.
            using (m_cancellationTokenSource.Token.Register(() => { isCanceled = true; }))
            {
                // Wait for a directory server and a domain...
                await Task.WhenAll(
                    m_directoryChanged.WaitAsync(m_cancellationTokenSource.Token),
                    m_domainChanged.WaitAsync(m_cancellationTokenSource.Token));

                if (isCanceled)
                {
                    // Passive auth process was canceled, stop here...
                    return;
                }
            }

            // retry starts false and is set only after a completed logon, so a pass ended by
            // cancellation does not repeat.
            bool retry = false;
            LogonResult result;
            do
            {
                CurrentState = State.Loading;

                await InitializeBrowser();
                // Cookies are cleared before every attempt so the identity page starts with none
                // left over from an earlier attempt.
                m_browser.Cookies.Clear();
                var client = InitializePassiveClient(m_browser);

                // Subscribed on each pass because a new client is built each time, and removed in
                // finally.
                client.InitialPageLoaded += OnPageLoaded;
                try
                {
                    // Authenticate with the passive window
                    var signInResult = await client.TrySignInAsync(Domain, m_cancellationTokenSource.Token);

                    // A failed sign-in ends the loop at once with the generic error; break still
                    // runs the finally block.
                    if (signInResult.Result != AuthResult.Success)
                    {
                        ErrorMessage = TLanguage.GetString(196);
                        TargetDirectory = "";
                        CurrentState = State.Error;
                        break;
                    }
                    else
                    {
                        // Connection shows only the Cancel button while the directory logon runs.
                        CurrentState = State.Connection;
                    }

                    // Build credentials object for logging onto the directory...
                    var credentials = new TokenCredentials(signInResult.SerializedToken);

                    // While this registration lives, canceling the token calls CancelLogOn on the
                    // service, which is passed as state so the callback captures nothing.
                    using (m_cancellationTokenSource.Token.Register(
                                                            service => ((IDirectoryService)service).CancelLogOn(),
                                                            state: m_directoryService))
                    {
                        // At this point we have an issuer token that can be used for setting up the role connection.
                        if (m_directoryService.IsIdleMode)
                        {
                            // In idle mode the existing session is resumed instead of logging on:
                            // the hosting logon control is hidden, input detection resumes, and
                            // the outcome counts as Success without using the new credentials.
                            m_directoryService.ResumeFromIdleMode();
                            m_logonControl.Hide();
                            m_workspace.Services.Get<Platform.Interfaces.Services.IInputDetectionService>().ResumeFromIdle();
                            result = LogonResult.Success;
                        }
                        else
                        {
                            result = await m_directoryService.LogOnAsync(
                                m_directory.DirectoryEndpoint,
                                credentials,
                                cancellationToken: m_cancellationTokenSource.Token);
                        }
                    }

                    // Success and ResendTokenNeeded both return to Unknown, which shows no panel;
                    // every other result shows the error panel.
                    CurrentState = (result == LogonResult.Success || result == LogonResult.ResendTokenNeeded)
                        ? State.Unknown
                        : State.Error;

                    var option = m_workspace.Options["Login"];
                    if (option != null)
                    {
                        // True only for Success and false for every other result, including
                        // ResendTokenNeeded; skipped when no Login option exists.
                        option["SupportsPassiveAuthentication"] = result == LogonResult.Success ? true : false;
                    }

                    // The message is translated from the result even on success; it is visible
                    // only while the error panel is shown.
                    ErrorMessage = TLanguage.GetString(result.TranslateEnumeration());
                    TargetDirectory = "";
                    // ResendTokenNeeded repeats the whole sign-in as long as the control is still
                    // visible.
                    retry = result == LogonResult.ResendTokenNeeded;
                }
                catch (Exception ex) when (ex is OperationCanceledException || (ex is AggregateException && (ex as AggregateException).InnerExceptions.Any(e => e is OperationCanceledException)))
                {
                    // If the exception is from the cancellation, reset the cancellation token source
                    // so that a new logon can be started.
                    var previous = m_cancellationTokenSource;
                    // Only cancellation, thrown directly or wrapped in an AggregateException, is
                    // handled; any other exception leaves the method after finally. The source is
                    // replaced here even if PerformCancellation already did so, which leaves a
                    // fresh token either way.
                    m_cancellationTokenSource = new CancellationTokenSource();
                    previous.Dispose();

                    // retry is cleared so that continue, which jumps to the loop condition, ends
                    // the loop.
                    retry = false;
                    continue;
                }
                finally
                {
                    client.InitialPageLoaded -= OnPageLoaded;
                }
            }
            while (retry && IsVisible);
        }
    }
}
