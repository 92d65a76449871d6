// Stand-in for the directory client's logon state (the framework assembly is not here).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public interface ILogin
    {
        bool IsLoggedOn { get; }

        /// <summary>
        /// True when the logged-on account is a service (a role) rather than a user.
        /// </summary>
        bool IsService { get; }

        /// <summary>
        /// The log of the log-ons.
        /// </summary>
        Lantedor.Diagnostics.Logging.ILogger Logger { get; }

        /// <summary>
        /// How long a log-on may take before it fails.
        /// </summary>
        System.TimeSpan LogonTimeout { get; set; }

        /// <summary>
        /// The credentials of the last log-on.
        /// </summary>
        Lantedor.Platform.Security.Credentials.ILoginCredential UserCredentials { get; set; }

        /// <summary>
        /// Whether a log-on refuses to follow the directory's redirection to another directory.
        /// </summary>
        bool PreventDirectoryRedirection { get; set; }

        /// <summary>
        /// Asked whether to go on with a server whose certificate is not trusted (endpoint, host name, certificate,
        /// policy); without it such a log-on stops.
        /// </summary>
        System.Func<System.Net.EndPoint, string, Lantedor.Net.Security.CertificateInfo, Lantedor.Net.Security.CertificateTrustPolicy, System.Threading.CancellationToken, System.Threading.Tasks.Task<bool>> UntrustedCertificateValidationCallback { get; set; }

        /// <summary>
        /// Asked for the answer to the directory's multi-factor challenge; without it such a log-on fails.
        /// </summary>
        System.Func<Lantedor.Platform.Interfaces.Security.MultiFactorChallenge, System.Threading.CancellationToken, System.Threading.Tasks.Task<Lantedor.Platform.Interfaces.Security.MultiFactorResponse>> MultiFactorChallengeHandler { get; set; }

        /// <summary>
        /// Asked for a new password when the user's password must change before the log-on; null keeps the old one
        /// and fails the log-on.
        /// </summary>
        event System.Func<Lantedor.Platform.Interfaces.Security.PasswordComplexitySettings, System.Threading.Tasks.Task<System.Security.SecureString>> RequestUserChangePasswordCallback;
    }
}
