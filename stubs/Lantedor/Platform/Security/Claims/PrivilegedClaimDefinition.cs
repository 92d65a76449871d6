// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): a right that needs privileges; an
// identity is granted it when it has a privilege claim for each of them.
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Security.Claims
{
    public sealed class PrivilegedClaimDefinition
    {
        public const string PrivilegeClaimType = "privilege";

        public PrivilegedClaimDefinition(params Privilege[] requiredPrivileges)
        {
            RequiredPrivileges = requiredPrivileges.ToList();
        }

        public IEnumerable<Privilege> RequiredPrivileges { get; }

        public bool IsGranted(ClaimsIdentity identity)
        {
            return RequiredPrivileges.All(p => identity.Claims.Any(c => c.Type == PrivilegeClaimType && c.Value == p.ToString()));
        }

        public static Claim CreateClaim(Privilege privilege)
        {
            return new Claim(PrivilegeClaimType, privilege.ToString());
        }
    }
}
