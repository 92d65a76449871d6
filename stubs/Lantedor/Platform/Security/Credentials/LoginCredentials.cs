// Stand-in for the platform's log-on credentials (the framework assembly is not here): a user name and its password.
using System.Net;
using System.Security;

namespace Lantedor.Platform.Security.Credentials
{
    public sealed class LoginCredentials : ILoginCredential
    {
        public LoginCredentials(string username, SecureString password)
        {
            NetworkCredentials = new NetworkCredential(username, password ?? new SecureString());
        }

        public NetworkCredential NetworkCredentials { get; }

        public SecureString Password => NetworkCredentials.SecurePassword;

        public string TryGetUsername()
        {
            return NetworkCredentials.UserName;
        }
    }
}
