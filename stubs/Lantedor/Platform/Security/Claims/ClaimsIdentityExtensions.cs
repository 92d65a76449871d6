// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): flag claims ("true" values).
using System;
using System.Linq;
using System.Security.Claims;

namespace Lantedor.Platform.Security.Claims
{
    public static class ClaimsIdentityExtensions
    {
        public static bool HasFlagClaim(this ClaimsIdentity identity, string claimType)
        {
            return identity.Claims.Any(c => c.Type == claimType && string.Equals(c.Value, "true", StringComparison.OrdinalIgnoreCase));
        }
    }
}
