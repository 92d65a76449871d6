// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the claims of service tokens.
using System;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public static class ServiceTokenDescriptor
    {
        public static readonly ClaimDefinition<Guid> AuthorizedServer = new ClaimDefinition<Guid>("authorizedServer");
    }
}
