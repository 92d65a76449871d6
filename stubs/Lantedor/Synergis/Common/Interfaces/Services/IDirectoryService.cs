// Stand-in for the client's log-on service contract (the host framework is not here; the workspace hands the service
// in): shows the log-on to a directory.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IDirectoryService
    {
        void ShowLogIn();

        void ShowLogIn(IDirectoryConnection directoryConnection);

        /// <summary>
        /// The proxy the service logs on.
        /// </summary>
        Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy { get; }

        /// <summary>
        /// Whether a log-on is under way.
        /// </summary>
        bool IsConnecting { get; }

        /// <summary>
        /// Whether the logged-on workspace is idle (locked until the user logs on again).
        /// </summary>
        bool IsIdleMode { get; }

        /// <summary>
        /// Raised when a log-on succeeded, before the workspace sees the proxy logged on.
        /// </summary>
        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOnEventArgs> BeforeLoggedOn;

        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LoggedOffEventArgs> LoggedOff;

        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LogonFailedEventArgs> LogonFailed;

        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LogonProgressEventArgs> LogonProgress;

        event System.EventHandler<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.LogonStatusEventArgs> LogonStatus;

        /// <summary>
        /// Starts a log-on to the directory; false when none could start (one is under way, or the proxy is logged on).
        /// Its outcome comes through the events.
        /// </summary>
        bool LogOn(string username, System.Security.SecureString password, string directory, bool useWindowsCredential, string supervisorName, System.Security.SecureString supervisorPassword);

        /// <summary>
        /// Stops the log-on under way.
        /// </summary>
        void CancelLogOn();

        /// <summary>
        /// Logs on to the directory at the end point with the credentials (a token of a passive sign-in...).
        /// </summary>
        System.Threading.Tasks.Task<Lantedor.Synergis.Common.Enumerations.LogonResult> LogOnAsync(string directoryEndpoint, Lantedor.Platform.Security.Credentials.ILoginCredential credentials, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        void LogOff();

        /// <summary>
        /// Leaves idle mode; the session goes on.
        /// </summary>
        void ResumeFromIdleMode();
    }
}
