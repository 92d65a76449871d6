// Stand-in for the framework's enumeration (the framework assembly is not here): the outcome of a log-on to a
// directory, members as the code names them.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum LogonResult
    {
        Success,
        Redirection,
        ResendTokenNeeded,
        InvalidCredentials,
        LicenseExpired,
        NoResponseFromDirectoryOrTimeout,
        SupervisorCredentialError,
        SupervisorCredentialExpired,
        SupervisorCredentialWrong,
        SessionLimitReached
    }
}
