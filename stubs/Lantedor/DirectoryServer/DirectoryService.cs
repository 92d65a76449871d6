// Stand-in for the client application's directory service (the host program is not here; the directory server is not
// rebuilt): logs the workspace's proxy on to the in-process directory (see DirectoryClient) and reports each log-on
// through the events the log-on panel listens to. Besides the user and password, the data file may ask for more:
//   <directory user="admin" password="..." supervisor="boss" supervisorPassword="..." windowsUser="DOMAIN\name"
//              token="...">
//     <certificate untrustedRoot="true" expired="false" revoked="false" dnsMismatch="false"/>
//     <multiFactor text="Enter the code" pattern="^\d{6}$" maxLength="6" response="123456"/>
//   </directory>
// supervisor: each log-on must name that supervisor and give the password; windowsUser: the Windows account that may
// log on with its Windows credentials; token: the token of a passive sign-in (LogOnAsync) that logs its user on;
// certificate: the server's certificate fails validation, so the user is asked
// (UntrustedCertificateValidationCallback of the proxy's login) whether to go on; multiFactor: the user must give the
// response (MultiFactorChallengeHandler). A user whose password expired (UserTarget) is asked for a new one
// (RequestUserChangePasswordCallback) before the log-on. The directory has no licence: its log-ons report the licence
// not valid.
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.Net.Security;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;

namespace Lantedor.DirectoryServer
{
    public sealed class DirectoryService : IDirectoryService, IWorkspaceExtension, INotifyPropertyChanged
    {
        /// <summary>
        /// The port of a directory server when its name gives none.
        /// </summary>
        public const int DefaultPort = 5500;

        readonly DirectoryClient m_client;
        CancellationTokenSource m_logOn;
        string m_server;
        bool m_isConnecting;
        bool m_isIdleMode;

        public DirectoryService(DirectoryClient client)
        {
            m_client = client ?? throw new ArgumentNullException(nameof(client));
            m_client.Proxy.BeforeLoggedOn += OnProxyBeforeLoggedOn;
            m_client.Proxy.LoggedOff += OnProxyLoggedOff;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<LoggedOnEventArgs> BeforeLoggedOn;

        public event EventHandler<LoggedOffEventArgs> LoggedOff;

        public event EventHandler<LogonFailedEventArgs> LogonFailed;

        public event EventHandler<LogonProgressEventArgs> LogonProgress;

        public event EventHandler<LogonStatusEventArgs> LogonStatus;

        /// <summary>
        /// Raised by ShowLogIn: the host's log-on window shows itself for the connection (null for none).
        /// </summary>
        public event EventHandler<IDirectoryConnection> LogInShown;

        public IDatastoreProxy Proxy => m_client.Proxy;

        public bool IsConnecting
        {
            get { return m_isConnecting; }
            private set
            {
                m_isConnecting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsConnecting)));
            }
        }

        public bool IsIdleMode
        {
            get { return m_isIdleMode; }
            private set
            {
                m_isIdleMode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsIdleMode)));
            }
        }

        /// <summary>
        /// Gives the workspace the "Login" options the log-on panel reads, when it has none.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            if (workspace?.Options != null && workspace.Options["Login"] == null)
            {
                workspace.Options.Add(new LoginOptions());
            }
        }

        public void ShowLogIn()
        {
            ShowLogIn(null);
        }

        public void ShowLogIn(IDirectoryConnection directoryConnection)
        {
            LogInShown?.Invoke(this, directoryConnection);
        }

        public bool LogOn(string username, SecureString password, string directory, bool useWindowsCredential, string supervisorName, SecureString supervisorPassword)
        {
            if (IsConnecting || m_client.IsLoggedOn)
            {
                return false;
            }
            m_logOn = new CancellationTokenSource();
            IsConnecting = true;
            Task logOn = LogOnAsync(username, password, directory, useWindowsCredential, supervisorName, supervisorPassword, m_logOn.Token);
            return true;
        }

        /// <summary>
        /// A token log-on: the data file names the token it accepts (&lt;directory token="..."&gt;), for its user.
        /// </summary>
        public Task<LogonResult> LogOnAsync(string directoryEndpoint, ILoginCredential credentials, CancellationToken cancellationToken = default(CancellationToken))
        {
            cancellationToken.ThrowIfCancellationRequested();
            InProcessDirectory data = m_client.Directory;
            string accepted = (string)data.Document.Root.Attribute("token");
            var token = credentials as TokenCredentials;
            if (token == null || string.IsNullOrEmpty(accepted) || token.SerializedToken != accepted)
            {
                return Task.FromResult(LogonResult.InvalidCredentials);
            }
            m_server = (directoryEndpoint ?? "localhost").Split(':')[0];
            m_client.Proxy.Login.UserCredentials = credentials;
            return Task.FromResult(m_client.IsLoggedOn || m_client.LogOn(data.User, data.Password) ? LogonResult.Success : LogonResult.InvalidCredentials);
        }

        public void CancelLogOn()
        {
            m_logOn?.Cancel();
        }

        public void LogOff()
        {
            IsIdleMode = false;
            m_client.LogOff();
        }

        public void ResumeFromIdleMode()
        {
            IsIdleMode = false;
        }

        async Task LogOnAsync(string username, SecureString password, string directory, bool useWindowsCredential, string supervisorName, SecureString supervisorPassword, CancellationToken cancellationToken)
        {
            InProcessDirectory data = m_client.Directory;
            XElement root = data.Document.Root;
            string[] address = (string.IsNullOrWhiteSpace(directory) ? "localhost" : directory.Trim()).Split(':');
            m_server = address[0];
            int port = address.Length > 1 && int.TryParse(address[1], out int given) ? given : DefaultPort;
            ILogin login = m_client.Proxy.Login;
            login.UserCredentials = useWindowsCredential ? (ILoginCredential)new IntegratedCredentials() : new LoginCredentials(username, password);
            LogonProgress?.Invoke(this, new LogonProgressEventArgs(1, 1));

            XElement certificate = root.Element("certificate");
            if (certificate != null)
            {
                var info = new CertificateInfo
                {
                    UntrustedRoot = (bool?)certificate.Attribute("untrustedRoot") ?? false,
                    Expired = (bool?)certificate.Attribute("expired") ?? false,
                    Revoked = (bool?)certificate.Attribute("revoked") ?? false,
                    DnsMismatch = (bool?)certificate.Attribute("dnsMismatch") ?? false
                };
                var validation = login.UntrustedCertificateValidationCallback;
                if (info.HasErrors && (validation == null || !await validation(new DnsEndPoint(m_server, port), m_server, info, CertificateTrustPolicy.AskUser, cancellationToken)))
                {
                    StopLogOn();
                    return;
                }
            }

            string user = username;
            string clearPassword = new NetworkCredential(string.Empty, password ?? new SecureString()).Password;
            if (useWindowsCredential)
            {
                string windowsUser = (string)root.Attribute("windowsUser");
                if (string.IsNullOrEmpty(windowsUser) || !string.Equals(windowsUser, login.UserCredentials.TryGetUsername(), StringComparison.OrdinalIgnoreCase))
                {
                    FailLogOn(LogonResult.InvalidCredentials);
                    return;
                }
                user = data.User;
                clearPassword = data.Password;
            }
            if (!data.IsValidLogon(user, clearPassword))
            {
                FailLogOn(LogonResult.InvalidCredentials);
                return;
            }

            string supervisor = (string)root.Attribute("supervisor");
            if (!string.IsNullOrEmpty(supervisor))
            {
                if (string.IsNullOrEmpty(supervisorName))
                {
                    FailLogOn(LogonResult.SupervisorCredentialError);
                    return;
                }
                if (!string.Equals(supervisor, supervisorName, StringComparison.OrdinalIgnoreCase)
                    || ((string)root.Attribute("supervisorPassword") ?? string.Empty) != new NetworkCredential(string.Empty, supervisorPassword ?? new SecureString()).Password)
                {
                    FailLogOn(LogonResult.SupervisorCredentialWrong);
                    return;
                }
            }

            DirectoryEntity userEntity = data.OfType(EntityType.User.ToString()).FirstOrDefault(e => string.Equals(e.Name, user, StringComparison.OrdinalIgnoreCase));
            var boUser = m_client.GetEntity(userEntity) as IBOUser;
            if (boUser != null && boUser.GetTimespanBeforePasswordExpires() < TimeSpan.Zero)
            {
                var loginTarget = (LoginTarget)MemberDispatchProxy.GetTarget(login);
                SecureString newPassword = await loginTarget.RequestUserChangePassword(new PasswordComplexitySettings { MinimumLength = (int?)root.Attribute("passwordMinimumLength") ?? 0 });
                if (cancellationToken.IsCancellationRequested)
                {
                    StopLogOn();
                    return;
                }
                if (newPassword == null || !boUser.ChangePassword(new NetworkCredential(string.Empty, clearPassword).SecurePassword, newPassword))
                {
                    FailLogOn(LogonResult.InvalidCredentials);
                    return;
                }
                clearPassword = data.Password;
            }

            XElement multiFactor = root.Element("multiFactor");
            if (multiFactor != null)
            {
                string pattern = (string)multiFactor.Attribute("pattern");
                var challenge = new MultiFactorChallenge
                {
                    ChallengeText = (string)multiFactor.Attribute("text"),
                    MaxResponseLength = (int?)multiFactor.Attribute("maxLength") ?? 0,
                    ExpectedResponsePattern = string.IsNullOrEmpty(pattern) ? null : new Regex(pattern)
                };
                var handler = login.MultiFactorChallengeHandler;
                MultiFactorResponse response = handler == null ? null : await handler(challenge, cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                {
                    StopLogOn();
                    return;
                }
                if (response == null || response.Result != AuthResult.Success || response.Response != (string)multiFactor.Attribute("response"))
                {
                    FailLogOn(LogonResult.InvalidCredentials);
                    return;
                }
            }

            if (cancellationToken.IsCancellationRequested || !m_client.LogOn(user, clearPassword))
            {
                StopLogOn();
                return;
            }
            var status = new LogonStatusEventArgs(m_server, port, LogonResult.Success);
            ((DatastoreProxyTarget)MemberDispatchProxy.GetTarget(m_client.Proxy)).OnLogonStatus(status);
            LogonStatus?.Invoke(this, status);
            IsConnecting = false;
        }

        /// <summary>
        /// Ends a log-on that the user stopped (or refused to go on with): the log-on panel sees a log-off.
        /// </summary>
        void StopLogOn()
        {
            LoggedOff?.Invoke(this, new LoggedOffEventArgs());
            IsConnecting = false;
        }

        void FailLogOn(LogonResult code)
        {
            LogonFailed?.Invoke(this, new LogonFailedEventArgs(code, false));
            IsConnecting = false;
        }

        void OnProxyBeforeLoggedOn(object sender, LoggedOnEventArgs e)
        {
            BeforeLoggedOn?.Invoke(this, new LoggedOnEventArgs { Server = m_server, LicenseValidationResult = e.LicenseValidationResult });
        }

        void OnProxyLoggedOff(object sender, LoggedOffEventArgs e)
        {
            IsIdleMode = false;
            LoggedOff?.Invoke(this, e);
        }
    }
}
