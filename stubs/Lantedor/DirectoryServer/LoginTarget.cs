// Stand-in for the directory client (the directory server is not rebuilt here): answers the log-on state of the proxy.
namespace Lantedor.DirectoryServer
{
    public sealed class LoginTarget
    {
        readonly DirectoryClient m_client;

        public LoginTarget(DirectoryClient client)
        {
            m_client = client;
        }

        public bool IsLoggedOn => m_client.IsLoggedOn;

        /// <summary>
        /// The client logs on as a user of the directory, never as a service.
        /// </summary>
        public bool IsService => false;

        public Lantedor.Diagnostics.Logging.ILogger Logger { get; } = Lantedor.Diagnostics.Logging.GlobalLogManager.GetClassLogger(typeof(LoginTarget));

        public System.TimeSpan LogonTimeout { get; set; } = System.TimeSpan.FromMinutes(1);

        public Lantedor.Platform.Security.Credentials.ILoginCredential UserCredentials { get; set; }

        public bool PreventDirectoryRedirection { get; set; }

        public System.Func<System.Net.EndPoint, string, Lantedor.Net.Security.CertificateInfo, Lantedor.Net.Security.CertificateTrustPolicy, System.Threading.CancellationToken, System.Threading.Tasks.Task<bool>> UntrustedCertificateValidationCallback { get; set; }

        public System.Func<Lantedor.Platform.Interfaces.Security.MultiFactorChallenge, System.Threading.CancellationToken, System.Threading.Tasks.Task<Lantedor.Platform.Interfaces.Security.MultiFactorResponse>> MultiFactorChallengeHandler { get; set; }

        public event System.Func<Lantedor.Platform.Interfaces.Security.PasswordComplexitySettings, System.Threading.Tasks.Task<System.Security.SecureString>> RequestUserChangePasswordCallback;

        /// <summary>
        /// Asks the subscriber for a new password (null when there is none or it gives none).
        /// </summary>
        internal System.Threading.Tasks.Task<System.Security.SecureString> RequestUserChangePassword(Lantedor.Platform.Interfaces.Security.PasswordComplexitySettings settings)
        {
            var callback = RequestUserChangePasswordCallback;
            return callback == null ? System.Threading.Tasks.Task.FromResult<System.Security.SecureString>(null) : callback(settings);
        }
    }
}
