// Stand-in for the directory client's token workflow (the directory server is not rebuilt): whether an identity
// may reach an entity: its token names the entity.
using System;
using System.Linq;
using System.Security.Claims;

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    public static class EntityAccessTokenRequest
    {
        public static bool IsEntityAuthorized(ClaimsIdentity identity, Guid entity)
        {
            return identity.Claims.Any(c => c.Type == SecurityTokenManager.EntityClaimType && Guid.TryParse(c.Value, out Guid value) && value == entity);
        }
    }
}
