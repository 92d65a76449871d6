// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): what resolving a token gave: the
// token and its identity, or the error.
using System.Security.Claims;

namespace Lantedor.Platform.Security.Claims
{
    public sealed class SecurityTokenValidationResult
    {
        private SecurityTokenValidationResult(SecurityToken userToken, ClaimsIdentity userIdentity, string error)
        {
            UserToken = userToken;
            UserIdentity = userIdentity;
            Error = error;
        }

        public bool Success => Error == null;

        public string Error { get; }

        public SecurityToken UserToken { get; }

        public ClaimsIdentity UserIdentity { get; }

        public static SecurityTokenValidationResult Succeeded(SecurityToken userToken)
        {
            return new SecurityTokenValidationResult(userToken, new ClaimsIdentity(userToken.Claims, "SecurityToken"), null);
        }

        public static SecurityTokenValidationResult Failed(string error)
        {
            return new SecurityTokenValidationResult(null, null, error);
        }
    }
}
