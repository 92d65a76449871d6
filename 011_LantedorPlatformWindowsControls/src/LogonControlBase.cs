/*
 * Drives a WPF sign-in panel against a directory service. Initialize wires up the workspace proxy
 * and directory service, binds IsConnecting and IsIdleMode one-way to that service, and loads
 * saved login options plus any override connection data into dependency properties that the XAML
 * binds to. Connect either resumes an idle session after checking the stored password, or hands
 * the typed values to the service's LogOn after installing certificate, multi-factor and
 * redirection settings. Progress, status, failure and logoff events then come back through
 * handlers that update a capped event log, the queue progress bar, the CanCancel flag and saved
 * preferences. Dispose unhooks every subscription.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Net.Security;
using Lantedor.Network;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Interfaces.DatastoreProxy;
using Lantedor.Platform.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Security;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Configuration.ApplicationSettings;
using Lantedor.Synergis.Windows.Controls;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Threading.Tasks;
using Lantedor.Windows.Controls;
using Lantedor.Workspace;
using Lantedor.Workspace.Interfaces;
using Lantedor.Workspace.Options;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using Converters = Lantedor.Common.Controls.Converters;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Base panel whose visuals come from derived classes through virtual hooks: Password,
    /// ProgressBar, SetFocus, SetSupervisorPassword, ClearPassword and the On* notifications. The
    /// base class keeps the logon state and event handling; a derived class that leaves a hook
    /// unchanged gets the empty or null behaviour written here.
    /// </summary>
    public class LogonControlBase : UserControl
    {
        #region Constants

        /// <summary>
        /// Upper bound on ConnectionEvents. LogEvent removes the oldest entries once the count
        /// passes this value, so the list never holds more than 100 messages.
        /// </summary>
        private const int EventThreshold = 100;

        #endregion

        #region Fields

        /// <summary>
        /// Connection passed to Initialize. It supplies override username, directory and
        /// credentials, and decides AutoConnectCredentials; it may be null, and the readers of it
        /// allow for that.
        /// </summary>
        private IDirectoryConnection m_directoryConnection;
        /// <summary>
        /// Fetched from the workspace services in Initialize. When it is null, Connect returns
        /// false and no directory events are subscribed.
        /// </summary>
        protected IDirectoryService m_directoryService;
        /// <summary>
        /// Connect uses it only in idle mode, to resume input detection after the session is
        /// resumed; without it, idle resume is skipped and a normal LogOn runs.
        /// </summary>
        protected IInputDetectionService m_inputDetectionService;

        private bool m_disposed;
        /// <summary>
        /// Set by derived classes. A failed logon with invalid credentials, or a cancel during
        /// connection, refocuses this element so the user can retype at once.
        /// </summary>
        protected IInputElement m_lastFocusedElement;
        /// <summary>
        /// Server name that the progress bar was last scaled for. A progress event from a different
        /// server (compared case-insensitively) rescales the bar.
        /// </summary>
        private string m_previousServer;
        /// <summary>
        /// Null means the progress bar has not yet been scaled for the current attempt. It is reset
        /// to null on failure, success, logoff and ResetLoginValues so that the next queue report
        /// sets a new Maximum.
        /// </summary>
        private int? m_queueLength;
        private readonly AutoResetEvent m_passwordChangeEvent = new AutoResetEvent(false);
        /// <summary>
        /// Captured once at construction and exposed through WindowsUsername; it does not change
        /// later in the control's life.
        /// </summary>
        private readonly string m_windowsUserName;

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty DirectoryHistoryProperty =
            DependencyProperty.Register("DirectoryHistory", typeof(IList<string>), typeof(LogonControlBase));

        /// <summary>
        /// Changes go through OnPropertyDirectoryChanged to the OnDirectoryChanged hook, so derived
        /// classes can react whether the value came from history, an override or the forced
        /// default.
        /// </summary>
        public static readonly DependencyProperty DirectoryProperty =
            DependencyProperty.Register("Directory", typeof(string), typeof(LogonControlBase), new PropertyMetadata(string.Empty, OnPropertyDirectoryChanged));

        public static readonly DependencyProperty LastEventProperty =
            DependencyProperty.Register("LastEvent", typeof(string), typeof(LogonControlBase));

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(LogonControlBase), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Has no CLR setter. Its value comes only from the one-way binding to the directory
        /// service set in Initialize, and each change runs OnIsConnectingChanged.
        /// </summary>
        public static readonly DependencyProperty IsConnectingProperty =
            DependencyProperty.Register("IsConnecting", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false, OnPropertyIsConnectingChanged));

        /// <summary>
        /// Like IsConnecting, this is filled only by a one-way binding to the directory service.
        /// Connect, Cancel and OnIsVisibleChanged branch on it.
        /// </summary>
        public static readonly DependencyProperty IsIdleModeProperty =
            DependencyProperty.Register("IsIdleMode", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false));

        public static readonly DependencyProperty UsernameHistoryProperty =
            DependencyProperty.Register("UsernameHistory", typeof(IList<string>), typeof(LogonControlBase));

        public static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register("Username", typeof(string), typeof(LogonControlBase), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty SupervisorNameProperty =
            DependencyProperty.Register("SupervisorName", typeof(string), typeof(LogonControlBase), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty UseWindowsCredentialProperty =
            DependencyProperty.Register("UseWindowsCredential", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false));

        public static readonly DependencyProperty ForceLogonDirectoryProperty =
            DependencyProperty.Register("ForceLogonDirectory", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Read-only keys below can be set only inside this class; the public getters read them
        /// through the key's DependencyProperty, so bindings see them but outside code cannot write
        /// them.
        /// </summary>
        private static readonly DependencyPropertyKey BufferedConnectionTextPropertyKey =
            DependencyProperty.RegisterReadOnly("BufferedConnectionText", typeof(string), typeof(LogonControlBase), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Defaults to true so an idle panel can always be dismissed; UpdateCancellationFlag
        /// recomputes it whenever IsBuffered or IsLoggedOn changes.
        /// </summary>
        private static readonly DependencyPropertyKey CanCancelPropertyKey =
            DependencyProperty.RegisterReadOnly("CanCancel", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(true));

        /// <summary>
        /// True while the logon request waits in the server queue behind others, set from
        /// OnProxyLogonProgress. Changes recompute CanCancel.
        /// </summary>
        private static readonly DependencyPropertyKey IsBufferedPropertyKey =
            DependencyProperty.RegisterReadOnly("IsBuffered", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false, OnPropertyIsBufferedChanged));

        /// <summary>
        /// Changes recompute CanCancel. Set true on BeforeLoggedOn and on a Success status, and
        /// false on failure, logoff, cancel and other statuses.
        /// </summary>
        private static readonly DependencyPropertyKey IsLoggedOnPropertyKey =
            DependencyProperty.RegisterReadOnly("IsLoggedOn", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false, OnPropertyIsLoggedOnChanged));

        private static readonly DependencyPropertyKey ServerPropertyKey =
            DependencyProperty.RegisterReadOnly("Server", typeof(string), typeof(LogonControlBase), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsSupervisorLogonRequiredProperty =
            DependencyProperty.Register("IsSupervisorLogonRequired", typeof(bool), typeof(LogonControlBase), new PropertyMetadata(false));

        /// <summary>
        /// WindowsCredentialsAvailaibility, used to set using windows credential available in login control.
        /// </summary>
        public static readonly DependencyProperty WindowsCredentialsAvailaibilityProperty =
            DependencyProperty.Register("WindowsCredentialsAvailaibility", typeof(WindowsCredentialsLogin), typeof(LogonControlBase),
                                        new PropertyMetadata(WindowsCredentialsLogin.Disabled));

        #endregion

        #region Events

        /// <summary>
        /// Raised by Hide. The host owns the real hiding or closing of the panel, so a control with
        /// no subscriber stays on screen.
        /// </summary>
        public event EventHandler RequestHide;

        #endregion

        #region Construction

        /// <summary>
        /// Reads the two history switches once per process. They default to true when no UI
        /// configuration or security section exists, and username history is always turned off when
        /// the compact feature flag is on, whatever the configuration says.
        /// </summary>
        static LogonControlBase()
        {
            EnableUsernamesHistory = true;
            EnableServersHistory = true;
            var config = ApplicationConfigurationBase.GetCurrentConfiguration() as UiApplicationConfigurationBase;
            if (config != null && config.Security != null)
            {
                EnableUsernamesHistory = config.Security.EnableUsernamesHistory;
                EnableServersHistory = config.Security.EnableServersHistory;
            }

            EnableUsernamesHistory = EnableUsernamesHistory && FeatureAvailabilityManager.IsSecurityCenterCompact == false;
        }

        /// <summary>
        /// If WindowsIdentity.GetCurrent throws, the environment user name is used instead, so
        /// construction does not fail on that. DataContext is set to the control itself so that
        /// XAML bindings resolve against these properties.
        /// </summary>
        public LogonControlBase()
        {
            try
            {
                m_windowsUserName = WindowsIdentity.GetCurrent().Name;
            }
            catch (Exception)
            {
                m_windowsUserName = Environment.UserName;
            }

            DataContext = this;
            Loaded += OnLoaded;
            IsVisibleChanged += OnIsVisibleChanged;
            ConnectionEvents = new ObservableCollection<string>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Must be called before Connect or any preference loading, since those use Workspace and
        /// Proxy. Throws when workspace is null; connectionInfo may be null.
        /// </summary>
        public void Initialize(IWorkspace workspace, IDirectoryConnection connectionInfo)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException();
            }

            // Proxy must be set before SubscribeProxy, which does nothing while Proxy is null.
            Workspace = workspace;
            Proxy = workspace.Proxy;

            m_directoryConnection = connectionInfo;
            SubscribeProxy();

            // Subscribe to directory events
            m_directoryService = Workspace.Services.Get<IDirectoryService>();
            m_inputDetectionService = Workspace.Services.Get<IInputDetectionService>();
            if (m_directoryService != null)
            {
                SubscribeDirectory();
                // The two bindings make the service the only writer of IsConnecting and
                // IsIdleMode; the control only observes them.
                Binding isConnecting = new Binding();
                isConnecting.Source = m_directoryService;
                isConnecting.Path = new PropertyPath("IsConnecting");
                isConnecting.Mode = BindingMode.OneWay;

                SetBinding(IsConnectingProperty, isConnecting);
                BindingExpression bindingExpressionIsConnecting = GetBindingExpression(IsConnectingProperty);

                Binding isIdleMode = new Binding();
                isIdleMode.Source = m_directoryService;
                isIdleMode.Path = new PropertyPath("IsIdleMode");
                isIdleMode.Mode = BindingMode.OneWay;

                SetBinding(IsIdleModeProperty, isIdleMode);
                BindingExpression bindingExpressionIsIdleMode = GetBindingExpression(IsIdleModeProperty);
            }

            // If the control is already loaded, OnLoaded has passed without a Workspace and did
            // nothing, so preferences and override data are loaded here instead. Otherwise
            // OnLoaded will do it later.
            if (IsLoaded)
            {
                LoadPreferences();
                LoadOverrideUserConnectionData(m_directoryConnection);

                SetFocus();
            }

            LastEvent = TLanguage.Idle;

            // The parameterless virtual Initialize runs last, after services, bindings and
            // preferences are in place, so derived code can rely on them.
            Initialize();
        }

        /// <summary>
        /// Hook for derived classes that own the password input; the base holds no password to
        /// clear.
        /// </summary>
        public virtual void ClearPassword()
        {
        }

        /// <summary>
        /// Connect using login controls value.
        /// </summary>
        public bool Connect()
        {
            // Returns false at once when no directory service was found in Initialize.
            bool result = false;
            if (m_directoryService != null)
            {
                // In idle mode no new logon is made. With login credentials, the typed password
                // must match the stored one; integrated credentials resume without a check. Either
                // way the service and the input detection both resume and the panel hides.
                if (IsIdleMode && m_inputDetectionService != null)
                {
                    LoginCredentials userCredential = Proxy.Login.UserCredentials as LoginCredentials;
                    IntegratedCredentials integratedCredential = Proxy.Login.UserCredentials as IntegratedCredentials;
                    if (userCredential != null)
                    {
                        if (SecureStringUtilities.StringEquals(userCredential.Password, Password))
                        {
                            m_directoryService.ResumeFromIdleMode();
                            Hide();

                            m_inputDetectionService.ResumeFromIdle();
                            return true;
                        }
                    }
                    else if (integratedCredential != null)
                    {
                        m_directoryService.ResumeFromIdleMode();
                        Hide();

                        m_inputDetectionService.ResumeFromIdle();
                        return true;
                    }

                    // Reached when idle mode has login credentials that do not match, or a
                    // credential of neither type; the session stays idle.
                    LogEvent(TLanguage.IncorrectUsernameOrPasswordPleaseRetry);
                    return false;
                }

                // OnConnecting runs before the logon starts. The three settings are written onto
                // the shared Login object on every attempt, so options changed since the last
                // attempt take effect.
                OnConnecting();
                m_directoryService.Proxy.Login.PreventDirectoryRedirection = PreventConnectionToDifferentDirectories;
                m_directoryService.Proxy.Login.UntrustedCertificateValidationCallback = UntrustedCertificateValidationCallback;
                m_directoryService.Proxy.Login.MultiFactorChallengeHandler = HandleMultiFactorChallenge;
                // Returns the service's answer to the start of the logon; progress, success and
                // failure then arrive through the subscribed directory events.
                result = m_directoryService.LogOn(Username, Password, Directory, UseWindowsCredential, SupervisorName, SupervisorPassword);
            }

            return result;
        }

        /// <summary>
        /// Hide login control and raise RequestHide.
        /// </summary>
        public void Hide()
        {
            // Closing the supervisor panel and clearing the name means the next showing starts
            // without a leftover supervisor prompt.
            ChangeSupervisorLogonPanelVisibility(false);

            SupervisorName = string.Empty;

            if (RequestHide != null)
            {
                RequestHide(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the connection data given by the directory connection.
        /// </summary>
        public virtual void LoadOverrideUserConnectionData(IDirectoryConnection directoryConnection)
        {
            // Null connection means nothing to override; the values from LoadPreferences remain.
            if (directoryConnection == null)
            {
                return;
            }

            // Missing entries are appended to the end of the history lists, while LoadPreferences
            // picks index 0. An override user therefore becomes the current value without becoming
            // the first history entry.
            var connectionHistory = directoryConnection.UserCredential;
            if (connectionHistory != null && !string.IsNullOrEmpty(connectionHistory.TryGetUsername()))
            {
                var username = connectionHistory.TryGetUsername();
                if (UsernameHistory != null && !UsernameHistory.Contains(username))
                {
                    UsernameHistory.Add(username);
                }

                Username = username;
            }

            var server = directoryConnection.Directory;
            if (server != null)
            {
                if (DirectoryHistory != null && !DirectoryHistory.Contains(server))
                {
                    DirectoryHistory.Add(server);
                }

                Directory = server;
            }

            // An empty stored password is not copied, so a password already in the control stays.
            var networkCredential = connectionHistory as LoginCredentials;
            if (networkCredential != null && networkCredential.NetworkCredentials.SecurePassword.Length > 0)
            {
                Password = networkCredential.NetworkCredentials.SecurePassword;
            }

            // Set on every call. A null or non-integrated credential turns Windows credentials
            // off, even if the loaded preferences turned them on.
            UseWindowsCredential = connectionHistory is IntegratedCredentials;

            if (directoryConnection.SupervisorCredential != null)
            {
                // The supervisor password is passed to the SetSupervisorPassword hook as a plain
                // string taken from NetworkCredential.Password, or null when the credential is not
                // a LoginCredentials.
                SupervisorName = directoryConnection.SupervisorCredential.TryGetUsername();
                var networkSupervisorCredential = directoryConnection.SupervisorCredential as LoginCredentials;
                var supervisorPassword = networkSupervisorCredential != null ? networkSupervisorCredential.NetworkCredentials.Password : null;
                SetSupervisorPassword(supervisorPassword);
            }
        }

        /// <summary>
        /// Loads the preference from the OptionManager.
        /// </summary>
        public void LoadPreferences()
        {
            // Reads the "Login" options block. Without it, every current value is left as it is.
            IOptionsExtension loginOption = Workspace.Options["Login"];
            if (loginOption != null)
            {
                if (EnableServersHistory)
                {
                    DirectoryHistory = (IList<string>)loginOption["DatastoreHistory"];
                }

                // ** connect panel is not allow to update login values
                if (EnableUsernamesHistory && IsConnecting == false)
                {
                    UsernameHistory = (IList<string>)loginOption["UsernameHistory"];
                    if (UsernameHistory.Count > 0)
                    {
                        Username = UsernameHistory[0];
                    }
                }

                // UseWindowsCredentials can be availaible, not availaible or forced to true
                WindowsCredentialsAvailaibility = (WindowsCredentialsLogin)loginOption["UseWindowsCredentials"];
                // AvailableAndForced always turns Windows credentials on; in any other state the
                // user's last saved choice is used.
                if (WindowsCredentialsAvailaibility == WindowsCredentialsLogin.AvailableAndForced)
                {
                    UseWindowsCredential = true;
                }
                else
                {
                    UseWindowsCredential = (bool)loginOption["IsWindowsCredential"];
                }

                // A restricted connection always uses the configured default directory and ignores
                // history; otherwise the first history entry is used when history is on and not
                // empty.
                ForceLogonDirectory = (bool)loginOption["RestrictConnectionParamsAccess"];
                if (ForceLogonDirectory)
                {
                    Directory = loginOption["DefaultLogonDirectory"] as string;
                }
                else if (EnableServersHistory && DirectoryHistory.Count > 0)
                {
                    Directory = DirectoryHistory[0];
                }

                // Stored here and copied to the Login object in Connect; OnProxyLogonStatus
                // reloads it after a successful logon.
                PreventConnectionToDifferentDirectories =
                    (bool)loginOption["PreventConnectionToDifferentDirectories"];
            }
        }

        /// <summary>
        /// Sets the status details button visibility.
        /// </summary>
        public virtual void SetStatusDetailsToVisible()
        {
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Handlers added here must be removed in UnsubscribeDirectory, which Dispose calls. An
        /// override that subscribes more should unsubscribe the same set.
        /// </summary>
        protected virtual void SubscribeDirectory()
        {
            if (m_directoryService != null)
            {
                m_directoryService.BeforeLoggedOn += OnProxyBeforeLoggedOn;
                m_directoryService.LoggedOff += OnProxyLoggedOff;
                m_directoryService.LogonFailed += OnProxyLogonFailed;
                m_directoryService.LogonProgress += OnProxyLogonProgress;
                m_directoryService.LogonStatus += OnProxyLogonStatus;
            }
        }

        protected virtual void UnsubscribeDirectory()
        {
            if (m_directoryService != null)
            {
                m_directoryService.BeforeLoggedOn -= OnProxyBeforeLoggedOn;
                m_directoryService.LoggedOff -= OnProxyLoggedOff;
                m_directoryService.LogonFailed -= OnProxyLogonFailed;
                m_directoryService.LogonProgress -= OnProxyLogonProgress;
                m_directoryService.LogonStatus -= OnProxyLogonStatus;
            }
        }

        /// <summary>
        /// Hooks the offline password-change request from the proxy's Login. Dispose removes it
        /// through UnsubscribeProxy.
        /// </summary>
        protected virtual void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.Login.RequestUserChangePasswordCallback += OnProxyRequestUserChangePassword;
            }
        }

        protected virtual void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.Login.RequestUserChangePasswordCallback -= OnProxyRequestUserChangePassword;
            }
        }

        /// <summary>
        /// Runs at the end of Initialize(IWorkspace, IDirectoryConnection); empty in the base.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Run later through the dispatcher from OnProxyBeforeLoggedOn, after the panel is hidden.
        /// The change dialog opens only when the box returns Ok, and it is disposed once closed.
        /// </summary>
        private void AskForPasswordChange()
        {
            string text = GetPasswordExpiryMessage();
            var result = WorkspaceMessageBox.Show(text, string.Empty, TLanguage.Yes, TLanguage.No, EmoMessageBoxImage.Warning, EmoMessageBoxInput.Ok);
            if (result.Input == EmoMessageBoxInput.Ok)
            {
                using (ChangePasswordDlg dialog = new ChangePasswordDlg())
                {
                    dialog.AutoChangePassword = true; // If we expired we want to force to enter a new password.
                    dialog.Initialize(Workspace);
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Cancel login control value.
        /// </summary>
        protected void Cancel()
        {
            // Login state is reset first. When a logon is in progress, only that attempt is
            // cancelled and the panel stays open for a retry.
            LastEvent = TLanguage.Idle;
            ResetLoginValues();
            if (IsConnecting)
            {
                m_directoryService.CancelLogOn();
                if (m_lastFocusedElement != null)
                {
                    // Refocus so the user can try again
                    m_lastFocusedElement.Focus();
                }
            }
            else
            {
                // Cancelling the idle prompt does not go back to the session: the user is logged
                // off, then the panel hides.
                if (IsIdleMode)
                {
                    m_directoryService.LogOff();
                }

                Hide();
            }

            OnCancelled();
        }

        /// <summary>
        /// Set the visibility of the supervisor logon panel and its content.
        /// </summary>
        /// <param name="isVisible">True is the panel should be shown, false otherwise.</param>
        protected virtual void ChangeSupervisorLogonPanelVisibility(bool isVisible)
        {
            // Base only sets the flag; derived classes may override this to show or hide the
            // supervisor panel itself.
            IsSupervisorLogonRequired = isVisible;
        }

        /// <summary>
        /// Returns time left before expiry in whole seconds. MaxValue means never expires or no
        /// time zone service; MinValue means the date arithmetic overflowed. Example: password
        /// changed at 10:00:00.700 with a 30-day expiration gives an expiry 30 days later at
        /// 10:00:00; if it is now 08:00:00.400 on the 28th day after the change, the result is 2
        /// days and 2 hours.
        /// </summary>
        private TimeSpan GetUserPasswordExpiryTimespan()
        {
            TimeSpan timespanBeforeExpiry;
            try
            {
                ITimeZoneService timeZones = Workspace.Services.Get<ITimeZoneService>();
                if (timeZones == null)
                {
                    return TimeSpan.MaxValue;
                }

                IBOUser user = Workspace.Proxy.EntityManager.CurrentUser;
                if (user.PasswordExpiration > 0)
                {
                    var lastModified = timeZones.ConvertTimeToLocal(user.PasswordLastModified, user.EntityGuid);
                    // Rebuilding the DateTime from its parts drops milliseconds from both times,
                    // so the difference has no sub-second part.
                    var dateTimeToExpire = new DateTime(lastModified.Year, lastModified.Month, lastModified.Day,
                                                        lastModified.Hour, lastModified.Minute, lastModified.Second)
                        .AddDays(user.PasswordExpiration);

                    var localTime = timeZones.ConvertTimeToLocal(DateTime.UtcNow, user.EntityGuid);
                    var localTimeWithoutMS = new DateTime(localTime.Year, localTime.Month, localTime.Day,
                                                          localTime.Hour,
                                                          localTime.Minute, localTime.Second);

                    TimeSpan diff = dateTimeToExpire - localTimeWithoutMS;
                    timespanBeforeExpiry = diff;
                }
                else
                {
                    // Password never expires : MaxValue means user is allowed to connect indefinitly
                    timespanBeforeExpiry = TimeSpan.MaxValue;
                }
            }
            catch (OverflowException)
            {
                // The timespan can be too big to calculate
                timespanBeforeExpiry = TimeSpan.MinValue;
            }

            return timespanBeforeExpiry;
        }

        private string GetPasswordExpiryMessage()
        {
            // Chooses the day count by comparing the part of t1 below one day with the seconds
            // left until 23:59:59 today. Example: at 22:00 there are 7199 seconds left; t1 of 1
            // day 3 hours gives 10800 > 7199, so the expiry falls on the day after tomorrow and
            // the count is 2.
            TimeSpan t1 = GetUserPasswordExpiryTimespan();

            // Convert to the timespan in seconds to make comparison between both timespans
            // Determines the number of seconds left in the day and compares it with the password expiry limit
            var timeZones = Workspace.Services.Get<ITimeZoneService>();
            var local = timeZones.ConvertTimeToLocal(DateTime.UtcNow, Workspace.Proxy.CurrentUserGuid);
            var endOfDayTimespan = new DateTime(local.Year, local.Month, local.Day, 23, 59, 59);
            var currentTimeSinceMidnightTimespan = (int)(endOfDayTimespan - local).TotalSeconds;
            // Only the hours, minutes and seconds of t1 are kept; whole days are handled by the
            // branches below.
            var passwordExpiryTimeSpan = t1.Hours * 60 * 60 + t1.Minutes * 60 + t1.Seconds;

            string exipryMessage;
            if (t1.Days == 0)
            {
                if (passwordExpiryTimeSpan > currentTimeSinceMidnightTimespan)
                {
                    // Your password expires after today's midnight (Tomorrow).
                    exipryMessage = TLanguage.GetString(7503);
                }
                else
                {
                    // Your password expires today.
                    exipryMessage = TLanguage.GetString(7368);
                }
            }
            else if (t1.Days == 1)
            {
                if (passwordExpiryTimeSpan > currentTimeSinceMidnightTimespan)
                {
                    // Your password expires after tomorrow.
                    exipryMessage = string.Format(TLanguage.GetString(7210), 2);
                }
                else
                {
                    // Your password expires tomorrow.
                    exipryMessage = TLanguage.GetString(7503);
                }
            }
            else
            {
                // Example for more than one day: at 10:00 there are 50399 seconds left; t1 of 3
                // days 3 hours gives 10800 < 50399, so the count is t1.Days, 3. At 22:00 it would
                // be 4.
                if (passwordExpiryTimeSpan > currentTimeSinceMidnightTimespan)
                {
                    // Your password expires after X days.
                    exipryMessage = string.Format(TLanguage.GetString(7210), t1.Days + 1);
                }
                else
                {
                    exipryMessage = string.Format(TLanguage.GetString(7210), t1.Days);
                }
            }

            return exipryMessage;
        }

        /// <summary>
        /// Formats the message, adds it to ConnectionEvents and sets it as LastEvent. Then it trims
        /// from the front until at most EventThreshold entries remain; for example, the 101st
        /// message removes the oldest. It finishes with the OnLogEvent hook.
        /// </summary>
        protected void LogEvent(string format, params object[] args)
        {
            string theMessage = args != null
                                ? string.Format(format, args)
                                : format;

            ConnectionEvents.Add(theMessage);
            LastEvent = theMessage;
            while (ConnectionEvents.Count > EventThreshold)
            {
                ConnectionEvents.RemoveAt(0);
            }

            OnLogEvent();
        }

        /// <summary>
        /// Hook run at the end of Cancel, after both the connecting and the idle paths.
        /// </summary>
        protected virtual void OnCancelled()
        {
        }

        /// <summary>
        /// Hook run by Connect just before the logon parameters are set; not reached on the
        /// idle-resume path.
        /// </summary>
        protected virtual void OnConnecting()
        {
        }

        protected virtual void OnDirectoryChanged()
        {
        }

        protected virtual void OnLogEvent()
        {
        }

        private void OnIsBufferedChanged()
        {
            UpdateCancellationFlag();
        }

        /// <summary>
        /// When the service reports that connecting has ended, the status line goes back to idle.
        /// </summary>
        private void OnIsConnectingChanged()
        {
            if (IsConnecting == false)
            {
                LastEvent = TLanguage.Idle;
            }
        }

        private void OnIsLoggedOnChanged()
        {
            UpdateCancellationFlag();
        }

        /// <summary>
        /// Called only on a Success status, so only credentials that worked are saved as current.
        /// The password is never saved here.
        /// </summary>
        private void PersistPreferences()
        {
            IDependencyPropertyContainer workspaceOptions = Workspace.Options["Login"];
            if (workspaceOptions != null)
            {
                workspaceOptions["CurrentDatastore"] = Directory;
                workspaceOptions["CurrentUsername"] = Username;
                workspaceOptions["IsWindowsCredential"] = UseWindowsCredential;
            }
        }

        /// <summary>
        /// Clearing IsLoggedOn and IsBuffered fires their change callbacks, which recompute
        /// CanCancel. Clearing the queue length makes the next progress event rescale the bar.
        /// </summary>
        private void ResetLoginValues()
        {
            IsLoggedOn = false;
            IsBuffered = false;
            m_queueLength = null;
        }

        /// <summary>
        /// Hook called after preferences load in Initialize or OnLoaded; empty in the base.
        /// </summary>
        protected virtual void SetFocus()
        {
        }

        /// <summary>
        /// Receives the supervisor password from LoadOverrideUserConnectionData; the base does not
        /// keep it.
        /// </summary>
        protected virtual void SetSupervisorPassword(string password)
        {
        }

        /// <summary>
        /// Cancel stays available unless the user is logged on and neither queued nor connecting.
        /// Example: IsLoggedOn true, IsBuffered false and IsConnecting false give false; the same
        /// with IsBuffered true gives true.
        /// </summary>
        private void UpdateCancellationFlag()
        {
            CanCancel = IsBuffered || IsConnecting || !IsLoggedOn;
        }

        /// <summary>
        /// The static callbacks below forward to instance methods; the type check ignores any other
        /// DependencyObject.
        /// </summary>
        private static void OnPropertyDirectoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LogonControlBase logonControlBase = d as LogonControlBase;
            if (logonControlBase != null)
            {
                logonControlBase.OnDirectoryChanged();
            }
        }

        private static void OnPropertyIsBufferedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LogonControlBase logonControlBase = d as LogonControlBase;
            if (logonControlBase != null)
            {
                logonControlBase.OnIsBufferedChanged();
            }
        }

        private static void OnPropertyIsConnectingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LogonControlBase logonControlBase = d as LogonControlBase;
            if (logonControlBase != null)
            {
                logonControlBase.OnIsConnectingChanged();
            }
        }

        private static void OnPropertyIsLoggedOnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LogonControlBase logonControlBase = d as LogonControlBase;
            if (logonControlBase != null)
            {
                logonControlBase.OnIsLoggedOnChanged();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Derived classes return their queue progress bar. With null, OnProxyLogonProgress skips
        /// the bar but still updates IsBuffered.
        /// </summary>
        protected virtual ProgressBar ProgressBar
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Plain CLR property. It is not bindable and is filled from the Login options.
        /// </summary>
        protected bool PreventConnectionToDifferentDirectories
        {
            get; set;
        }
        /// <summary>
        /// Shows the server the queue belongs to; set only when the progress bar is rescaled.
        /// </summary>
        public string BufferedConnectionText
        {
            get
            {
                return (string)GetValue(BufferedConnectionTextPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(BufferedConnectionTextPropertyKey, value);
            }
        }

        public bool CanCancel
        {
            get
            {
                return (bool)GetValue(CanCancelPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(CanCancelPropertyKey, value);
            }
        }

        /// <summary>
        /// Bounded log of logon messages, oldest first. OnProxyLoggedOff empties it.
        /// </summary>
        public ObservableCollection<string> ConnectionEvents
        {
            get;
            private set;
        }

        /// <summary>
        /// Directory that Connect sends to LogOn. Set from history, the forced default or the
        /// override connection.
        /// </summary>
        public string Directory
        {
            get
            {
                return (string)GetValue(DirectoryProperty);
            }

            protected set
            {
                SetValue(DirectoryProperty, value);
            }
        }

        public IList<string> DirectoryHistory
        {
            get
            {
                return (IList<string>)GetValue(DirectoryHistoryProperty);
            }

            set
            {
                SetValue(DirectoryHistoryProperty, value);
            }
        }

        public bool IsBuffered
        {
            get
            {
                return (bool)GetValue(IsBufferedPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(IsBufferedPropertyKey, value);
            }
        }

        public bool IsLoggedOn
        {
            get
            {
                return (bool)GetValue(IsLoggedOnPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(IsLoggedOnPropertyKey, value);
            }
        }

        public string LastEvent
        {
            get
            {
                return (string)GetValue(LastEventProperty);
            }

            set
            {
                SetValue(LastEventProperty, value);
            }
        }

        /// <summary>
        /// The base stores nothing: get returns null and set discards the value. Idle resume,
        /// password loading and offline password change need a derived override to work.
        /// </summary>
        public virtual SecureString Password
        {
            get { return null; }
            set { }
        }

        /// <summary>
        /// Server name from the latest logon status event. Used to label the queue and to detect a
        /// server change while buffered.
        /// </summary>
        public string Server
        {
            get
            {
                return (string)GetValue(ServerPropertyKey.DependencyProperty);
            }

            private set
            {
                SetValue(ServerPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user is currently connecting.
        /// </summary>
        public bool IsConnecting
        {
            get
            {
                return (bool)GetValue(IsConnectingProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the workspace is logged on and in a state of idle.
        /// </summary>
        public bool IsIdleMode
        {
            get
            {
                return (bool)GetValue(IsIdleModeProperty);
            }
        }

        /// <summary>
        /// Gets the Username to use for authentication.
        /// </summary>
        public string Username
        {
            get
            {
                return (string)GetValue(UsernameProperty);
            }

            protected set
            {
                SetValue(UsernameProperty, value);
            }
        }

        /// <summary>
        /// Cleared by Hide; sent with SupervisorPassword to LogOn.
        /// </summary>
        public string SupervisorName
        {
            get { return (string)GetValue(SupervisorNameProperty); }
            set { SetValue(SupervisorNameProperty, value); }
        }

        /// <summary>
        /// Plain CLR property, not bindable. Passed to LogOn as is and not cleared by Hide.
        /// </summary>
        public SecureString SupervisorPassword
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a list of user names.
        /// </summary>
        public IList<string> UsernameHistory
        {
            get
            {
                return (IList<string>)GetValue(UsernameHistoryProperty);
            }

            set
            {
                SetValue(UsernameHistoryProperty, value);
            }
        }

        public bool UseWindowsCredential
        {
            get
            {
                return (bool)GetValue(UseWindowsCredentialProperty);
            }

            protected set
            {
                SetValue(UseWindowsCredentialProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a flag to indicate whether user can change the server connection information.
        /// </summary>
        public bool ForceLogonDirectory
        {
            get { return (bool)GetValue(ForceLogonDirectoryProperty); }
            protected set { SetValue(ForceLogonDirectoryProperty, value); }
        }

        public bool IsSupervisorLogonRequired
        {
            get
            {
                return (bool)GetValue(IsSupervisorLogonRequiredProperty);
            }

            set
            {
                SetValue(IsSupervisorLogonRequiredProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a state to indicates the availability of the Windows Credentials login.
        /// </summary>
        public WindowsCredentialsLogin WindowsCredentialsAvailaibility
        {
            get { return (WindowsCredentialsLogin)GetValue(WindowsCredentialsAvailaibilityProperty); }
            set { SetValue(WindowsCredentialsAvailaibilityProperty, value); }
        }

        public string WindowsUsername
        {
            get
            {
                return m_windowsUserName;
            }
        }

        public IDatastoreProxy Proxy
        {
            get;
            private set;
        }

        /// <summary>
        /// Gives the user credential only when the connection asks for auto-connect; otherwise
        /// null, including when no connection was given.
        /// </summary>
        protected ILoginCredential AutoConnectCredentials
        {
            get
            {
                return m_directoryConnection?.AutoConnect == true
                    ? m_directoryConnection.UserCredential
                    : null;
            }
        }

        public IWorkspace Workspace
        {
            get;
            private set;
        }

        /// <summary>
        /// Both history switches are static: set once in the static constructor and shared by every
        /// instance.
        /// </summary>
        public static bool EnableUsernamesHistory
        {
            get;
            private set;
        }

        public static bool EnableServersHistory
        {
            get;
            private set;
        }

        #endregion

        #region Proxy Events

        /// <summary>
        /// A logoff during connection is logged as a failure. The status line and event log are
        /// then cleared and the login state reset, since the logoff may come before the logon
        /// started or finished.
        /// </summary>
        private void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            if (IsConnecting)
            {
                LogEvent(TLanguage.ConnectionFailed);
            }

            //It's possible that logon is cancelled before it actually starts or is completed.
            LastEvent = TLanguage.Idle; //Clear the last event and reset the indicator
            ConnectionEvents.Clear();

            ResetLoginValues();
        }

        /// <summary>
        /// Marks the panel as logged on and drops the typed password before anything else.
        /// </summary>
        private void OnProxyBeforeLoggedOn(object sender, LoggedOnEventArgs e)
        {
            IsLoggedOn = true;
            Password = null;
            LogEvent(TLanguage.LoggedIn, e.Server);

            IBOUser user = Proxy.EntityManager.CurrentUser;
            // Checks expiry only for passwords that expire. The notification period defaults to 7
            // days when there is no proxy; otherwise it comes from the system configuration.
            if (user != null && user.GetTimespanBeforePasswordExpires() != TimeSpan.MaxValue)
            {
                IBOSystemConfiguration systemConfiguration = null;
                int passwordExpiryNotificationPeriod = 7;
                if (Proxy != null)
                {
                    systemConfiguration = Proxy.EntityManager.SystemConfiguration;
                    passwordExpiryNotificationPeriod = systemConfiguration.PasswordExpiryNotificationPeriod;
                }

                TimeSpan timeBeforeExpiry = user.GetTimespanBeforePasswordExpires();
                // Prompts only when expiry is between 0 and period-1 whole days away and the user
                // may change the password. With a 7-day period, 3 days left prompts, 7 days does
                // not, and a negative span does not. BeginInvoke queues the prompt to run after
                // this handler returns.
                if (timeBeforeExpiry.Days >= 0 && timeBeforeExpiry.Days < passwordExpiryNotificationPeriod && user.IsGranted(Privilege.ChangeOwnPassword))
                {
                    this.Hide();
                    Action AskPasswordChange = new Action(() => AskForPasswordChange());
                    Dispatcher.BeginInvoke(AskPasswordChange);
                }
            }

            // License problems do not block the logon; the warning is queued on the dispatcher and
            // shown after the handler returns.
            if (!e.LicenseIsValid())
            {
                Action warnLicense = new Action(() =>
                {
                    string message = Converters.EnumToTextConverter.ConvertEnumToText(e.LicenseValidationResult);
                    WorkspaceMessageBox.Show(message, string.Empty, TLanguage.Ok, EmoMessageBoxImage.Information);
                });

                Dispatcher.BeginInvoke(warnLicense);
            }

            // The panel hides at the end of a successful logon if it has not already hidden for
            // the password prompt.
            if (this.IsVisible)
            {
                this.Hide();
            }
        }

        private void OnProxyLogonFailed(object sender, LogonFailedEventArgs e)
        {
            IsLoggedOn = false;
            m_queueLength = null; // Reset the queue length for the next time.

            // Gives each failure code its own UI reaction. All codes, including those not listed,
            // still reach the logging below.
            switch (e.Code)
            {
                case LogonResult.InvalidCredentials:
                    if (m_lastFocusedElement != null)
                    {
                        //Re-focus so the user can try again
                        m_lastFocusedElement.Focus();
                    }

                    break;

                case LogonResult.LicenseExpired:
                    if (!e.IsLicenseValid)
                    {
                        EmoMessageBox.Show(TLanguage.ServerLicenseIsNotValid, string.Empty, TLanguage.Ok, EmoMessageBoxImage.Error, null);
                    }

                    break;

                case LogonResult.NoResponseFromDirectoryOrTimeout:
                    EmoMessageBox.Show(TLanguage.RequestTimeoutServerMightBeUnreachable, string.Empty, TLanguage.Ok, string.Empty, EmoMessageBoxImage.Error, EmoMessageBoxInput.Ok, null);
                    break;

                // Any supervisor credential problem opens the supervisor panel so the approval can
                // be entered or corrected.
                case LogonResult.SupervisorCredentialError:
                case LogonResult.SupervisorCredentialExpired:
                case LogonResult.SupervisorCredentialWrong:
                    ChangeSupervisorLogonPanelVisibility(true);
                    break;

                case LogonResult.SessionLimitReached:
                    EmoMessageBox.Show(TLanguage.UserConnectionsAreLimitedBySystemPolicy, string.Empty, TLanguage.Ok, string.Empty, EmoMessageBoxImage.Error, EmoMessageBoxInput.Ok, null);
                    break;
            }

            // The translated code text is prefixed with the localized error label only when the
            // code is an error.
            string message = TLanguage.GetString(e.Code.TranslateEnumeration());
            if (e.Code.IsErroneous())
            {
                message = $"{TLanguage.ErrorColon}: {message}";
            }

            LogEvent(message);
        }

        /// <summary>
        /// Position 1 is treated as not buffered, since only positions above 1 set IsBuffered.
        /// </summary>
        private void OnProxyLogonProgress(object sender, LogonProgressEventArgs e)
        {
            int bufferLength = e.YourCurrentPositionInQueue;
            int totalRequestsCount = e.CurrentTotalRequestsCount;
            bool isBuffered = bufferLength > 1;
            ProgressBar pb = ProgressBar;
            if (pb != null)
            {
                // The bar is rescaled on the first report of an attempt, or when a non-empty
                // Server differs from the last one. The total at that moment becomes Maximum and
                // stays fixed for the rest of that attempt.
                if (m_queueLength == null || (!string.IsNullOrEmpty(Server) && Server.Equals(m_previousServer, StringComparison.CurrentCultureIgnoreCase) == false))
                {
                    m_previousServer = Server;
                    BufferedConnectionText = string.Format(TLanguage.ConnectedTo, Server);
                    m_queueLength = totalRequestsCount;
                    pb.Maximum = totalRequestsCount;
                }

                // Progress is how many requests are no longer ahead of this one, clamped to the
                // bar range. Example: Maximum 50 and position 10 give 40 of 50; position 60 gives
                // -10, which is raised to Minimum.
                int value = (int)pb.Maximum - bufferLength;
                value = Math.Max((int)pb.Minimum, value);
                value = Math.Min((int)pb.Maximum, value);
                pb.Value = value;
                pb.ToolTip = string.Format(TLanguage.LogonQueueProgress, value, pb.Maximum);
            }

            IsBuffered = isBuffered;
        }

        /// <summary>
        /// Every status updates Server and adds a translated message to the log.
        /// </summary>
        private void OnProxyLogonStatus(object sender, LogonStatusEventArgs e)
        {
            Server = e.Server;

            string message = TLanguage.GetString(e.Code.TranslateEnumeration());
            if (e.Code == LogonResult.Success)
            {
                IsLoggedOn = true;
                m_queueLength = null;
                LastEvent = null;
                // On success the working credentials are saved, and the redirection setting is
                // read again from options and pushed to the Login object.
                PersistPreferences();

                PreventConnectionToDifferentDirectories =
                    (bool)Workspace.Options["Login"]["PreventConnectionToDifferentDirectories"];
                m_directoryService.Proxy.Login.PreventDirectoryRedirection = PreventConnectionToDifferentDirectories;
            }
            else if (e.Code == LogonResult.Redirection)
            {
                // For a redirection, the target is appended to the message: a port other than 5500
                // gives the full endpoint string, and 5500 gives only the server name.
                if (e.Port != 5500)
                {
                    message += EndPointHelper.BuildStandardString(e.Server, e.Port);
                }
                else
                {
                    message += e.Server;
                }
            }
            else
            {
                IsLoggedOn = false;
            }

            LogEvent(message);
        }

        /// <summary>
        /// May be called off the UI thread, so it switches to the dispatcher before building the
        /// dialog. Cancelling the token closes the dialog through its own dispatcher, and
        /// ShowDialog then returns whatever Result holds. The registration is disposed before the
        /// dialog, so a later cancel does not touch a closed window.
        /// </summary>
        private async Task<MultiFactorResponse> HandleMultiFactorChallenge(MultiFactorChallenge challenge, CancellationToken ct)
        {
            await TaskEx.SwitchToThread(Dispatcher);

            using (var dlg = new MultiFactorChallengeDlg(challenge))
            {
                using (ct.Register(state => ((MultiFactorChallengeDlg)state).Dispatcher.BeginInvoke((Action)((MultiFactorChallengeDlg)state).Close), dlg))
                {
                    dlg.Owner = Workspace.ActiveMonitor.Window;
                    dlg.ShowDialog();
                    return dlg.Result;
                }
            }
        }

        /// <summary>
        /// Lets the user accept or reject a certificate that is not trusted. The same thread switch
        /// and cancel-closes-dialog pattern as the multi-factor handler is used, and the return
        /// value is the dialog's Result.
        /// </summary>
        protected async Task<bool> UntrustedCertificateValidationCallback(EndPoint effectiveEndpoint, string resolvedHostname, CertificateInfo cert, CertificateTrustPolicy trustPolicy, CancellationToken ct)
        {
            await TaskEx.SwitchToThread(Dispatcher);

            using (var confirmationDlg = new SecureLogonConfirmationDlg(resolvedHostname, Workspace, cert))
            {
                using (ct.Register(state => ((SecureLogonConfirmationDlg)state).Dispatcher.BeginInvoke((Action)((SecureLogonConfirmationDlg)state).Close), confirmationDlg))
                {
                    confirmationDlg.Owner = Workspace.ActiveMonitor.Window;
                    confirmationDlg.ShowDialog();
                    return confirmationDlg.Result;
                }
            }
        }

        /// <summary>
        /// Does nothing until Initialize has set Workspace; Initialize then does this loading
        /// itself when the control is already loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Workspace != null)
            {
                LoadPreferences();
                LoadOverrideUserConnectionData(m_directoryConnection);

                SetFocus();
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Reloads history and overrides each time the panel becomes visible, except in idle
            // mode, where the logged-on session's values are kept for the resume check.
            if (IsVisible && !IsIdleMode && Workspace != null)
            {
                LoadPreferences();
                LoadOverrideUserConnectionData(m_directoryConnection);
            }
        }

        /// <summary>
        /// Called through the proxy when a new password is required. The dialog is given the
        /// complexity rules and the current password. On OK the new password replaces Password and
        /// is returned; cancel or close returns null.
        /// </summary>
        private async Task<SecureString> OnProxyRequestUserChangePassword(PasswordComplexitySettings passwordComplexitySettings)
        {
            await TaskEx.SwitchToThread(this.Dispatcher);

            using (var dlg = new OfflineChangePasswordDlg())
            {
                dlg.Owner = Workspace.ActiveMonitor.Window;
                dlg.Initialize(passwordComplexitySettings, Password);
                bool? result = dlg.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    this.Password = dlg.Password;
                    return dlg.Password;
                }
            }

            return null;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Only an explicit Dispose does the work: it removes the load and visibility handlers plus
        /// the proxy and directory subscriptions, so the long-lived services stop referencing this
        /// control. The flag makes repeat calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!m_disposed)
                {
                    Loaded -= OnLoaded;
                    IsVisibleChanged -= OnIsVisibleChanged;
                    UnsubscribeProxy();
                    UnsubscribeDirectory();
                    m_passwordChangeEvent.Close();
                    m_passwordChangeEvent.Dispose();

                    m_disposed = true;
                }
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Finalization passes false, so nothing is released on this path.
        /// </summary>
        ~LogonControlBase()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }

        #endregion
    }
}
