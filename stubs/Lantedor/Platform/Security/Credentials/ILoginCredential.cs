// Stand-in for the platform's log-on credentials (the framework assembly is not here): what a log-on to a directory
// is made with.
namespace Lantedor.Platform.Security.Credentials
{
    public interface ILoginCredential
    {
        /// <summary>
        /// The name of the user the credential is for, or null when it names none.
        /// </summary>
        string TryGetUsername();
    }
}
