// Stand-in for the directory client's token workflow (the directory server is not rebuilt): issues tokens over the
// in-process directory (stubs/Lantedor/DirectoryServer), as the issuer "lantedor://Directory/", valid one hour, for the
// logged-on user (none while logged off): a token for an entity exists only for an entity of the directory, and
// carries the entity and the privileges that its element lists (attribute privileges, comma separated).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Lantedor.DirectoryServer;
using Lantedor.Platform.Security.Claims;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public sealed class SecurityTokenManager : ISecurityTokenManager
    {
        public const string Issuer = "lantedor://Directory/";
        public const string EntityClaimType = "entity";
        public const string UsernameClaimType = "username";
        public static readonly TimeSpan Validity = TimeSpan.FromHours(1);

        private readonly InProcessDirectory m_directory;
        private readonly Func<string> m_currentUser;

        /// <summary>
        /// <paramref name="currentUser"/> gives the name of the logged-on user, or null while logged off.
        /// </summary>
        public SecurityTokenManager(InProcessDirectory directory, Func<string> currentUser)
        {
            m_directory = directory;
            m_currentUser = currentUser;
        }

        public Task<AccessTokenResult> GetAccessTokenAsync(IGlobalAccessTokenDescriptor descriptor)
        {
            string user = m_currentUser();
            return Task.FromResult(user == null ? new AccessTokenResult(null, NotLoggedOn) : Issue(descriptor, null, UserClaims(user)));
        }

        public Task<AccessTokensResult> GetAccessTokensAsync(IAccessTokenDescriptor<Guid> descriptor, IEnumerable<Guid> entities)
        {
            string user = m_currentUser();
            var results = new List<AccessTokenResult>();
            foreach (Guid entityGuid in entities)
            {
                DirectoryEntity entity = m_directory.Find(entityGuid);
                if (user == null)
                {
                    results.Add(new AccessTokenResult(entityGuid, NotLoggedOn));
                    continue;
                }
                if (entity == null)
                {
                    results.Add(new AccessTokenResult(entityGuid, "Unknown entity " + entityGuid.ToString("B")));
                    continue;
                }
                IEnumerable<Claim> claims = UserClaims(user)
                    .Concat(new[] { new Claim(EntityClaimType, entityGuid.ToString()) })
                    .Concat(Privileges(entity).Select(PrivilegedClaimDefinition.CreateClaim));
                results.Add(Issue(descriptor, entityGuid, claims));
            }
            return Task.FromResult(new AccessTokensResult(results));
        }

        private const string NotLoggedOn = "Not logged on";

        private static IEnumerable<Claim> UserClaims(string user)
        {
            return new[] { new Claim(UsernameClaimType, user) };
        }

        private static IEnumerable<Privilege> Privileges(DirectoryEntity entity)
        {
            string privileges = entity["privileges"] ?? string.Empty;
            foreach (string name in privileges.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (Enum.TryParse(name.Trim(), out Privilege privilege))
                {
                    yield return privilege;
                }
            }
        }

        private static AccessTokenResult Issue(IAccessTokenDescriptor descriptor, object input, IEnumerable<Claim> claims)
        {
            DateTime validTo = DateTime.UtcNow + Validity;
            var token = new SecurityToken(new[] { descriptor.Audience }, Issuer, validTo, descriptor.Claims.Concat(claims));
            return new AccessTokenResult(input, token.Serialize(), validTo);
        }
    }
}
