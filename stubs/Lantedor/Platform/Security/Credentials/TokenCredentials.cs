// Stand-in for the platform's log-on credentials (the framework assembly is not here): a token that an identity
// provider issued to the user (passive sign-in).
namespace Lantedor.Platform.Security.Credentials
{
    public sealed class TokenCredentials : ILoginCredential
    {
        public TokenCredentials(string serializedToken)
        {
            SerializedToken = serializedToken;
        }

        public string SerializedToken { get; }

        /// <summary>
        /// The token names no user by itself: the directory finds the user from it.
        /// </summary>
        public string TryGetUsername()
        {
            return null;
        }
    }
}
