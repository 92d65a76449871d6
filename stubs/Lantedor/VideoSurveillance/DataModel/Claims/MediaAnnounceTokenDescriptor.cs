// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the token with which an agent announces
// media of an entity.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public class MediaAnnounceTokenDescriptor : IGlobalAccessTokenDescriptor
    {
        public const string AudienceUri = "lantedor://MediaAnnounce/";

        public MediaAnnounceTokenDescriptor(Guid entity)
        {
            Entity = entity;
        }

        public Guid Entity { get; }

        public IEnumerable<Claim> Claims => new[] { new Claim(SecurityTokenManager.EntityClaimType, Entity.ToString()) };

        public string Audience => AudienceUri;

        public static void SetupSecurityTokenHandlerConfig(SecurityTokenHandlerConfigBuilder builder)
        {
            builder.Register(AudienceUri);
        }
    }
}
