using System.Net;
using System.Security;
using Lantedor.Platform.Security.Credentials;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.Synergis.Windows.Data.CommandLine
{
    /// <summary>
    /// The directory and user a log-on is for, as the command line gives them.
    /// </summary>
    public sealed class DirectoryConnection : IDirectoryConnection
    {
        readonly string m_password;

        public DirectoryConnection(string directory, string userName, string password, string supervisorName, bool useWindowsAuthentication, bool autoConnect)
        {
            Directory = directory;
            UserName = userName;
            m_password = password;
            SupervisorName = supervisorName;
            UseWindowsAuthentication = useWindowsAuthentication;
            AutoConnect = autoConnect;
        }

        public string Directory { get; }

        public string UserName { get; }

        public string SupervisorName { get; }

        public bool UseWindowsAuthentication { get; }

        public bool AutoConnect { get; }

        /// <summary>
        /// The Windows user's credentials, or the user's name with the password the command line gives (empty when none).
        /// </summary>
        public ILoginCredential UserCredential => UseWindowsAuthentication
            ? new IntegratedCredentials()
            : string.IsNullOrEmpty(UserName) ? null : (ILoginCredential)new LoginCredentials(UserName, new NetworkCredential(string.Empty, m_password).SecurePassword);

        public ILoginCredential SupervisorCredential => string.IsNullOrEmpty(SupervisorName) ? null : new LoginCredentials(SupervisorName, new SecureString());
    }
}
