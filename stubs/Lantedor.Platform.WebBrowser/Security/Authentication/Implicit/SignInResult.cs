// Stand-in for the platform's passive sign-in (the identity provider is not here): the outcome of a sign-in, with the
// token the identity provider issued when it succeeded.
using Lantedor.Platform.Interfaces.Security;

namespace Lantedor.Platform.Security.Authentication.Implicit
{
    public class SignInResult
    {
        public SignInResult(AuthResult result, string serializedToken)
        {
            Result = result;
            SerializedToken = serializedToken;
        }

        public AuthResult Result { get; }

        public string SerializedToken { get; }
    }
}
