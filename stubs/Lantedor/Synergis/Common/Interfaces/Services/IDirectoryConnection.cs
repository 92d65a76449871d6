// Stand-in for the client's log-on contract (the framework assembly is not here): the directory and user a log-on is for.
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IDirectoryConnection
    {
        string Directory { get; }

        string UserName { get; }

        string SupervisorName { get; }

        bool UseWindowsAuthentication { get; }

        bool AutoConnect { get; }

        /// <summary>
        /// The credentials of the user (null when none is given).
        /// </summary>
        Lantedor.Platform.Security.Credentials.ILoginCredential UserCredential { get; }

        /// <summary>
        /// The credentials of the supervisor who approves the log-on (null when none is given).
        /// </summary>
        Lantedor.Platform.Security.Credentials.ILoginCredential SupervisorCredential { get; }
    }
}
