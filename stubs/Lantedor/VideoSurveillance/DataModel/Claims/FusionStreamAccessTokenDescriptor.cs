// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the token of a fusion stream, for the
// server that may serve it.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public class FusionStreamAccessTokenDescriptor : IGlobalAccessTokenDescriptor
    {
        public const string AudienceUri = "lantedor://FusionStream/";

        public FusionStreamAccessTokenDescriptor(Guid authorizedServer, Guid fusionStream)
        {
            AuthorizedServer = authorizedServer;
            FusionStream = fusionStream;
        }

        public Guid AuthorizedServer { get; }

        public Guid FusionStream { get; }

        public IEnumerable<Claim> Claims => new[]
        {
            ServiceTokenDescriptor.AuthorizedServer.CreateClaim(AuthorizedServer),
            new Claim(SecurityTokenManager.EntityClaimType, FusionStream.ToString()),
        };

        public string Audience => AudienceUri;

        public static void SetupSecurityTokenHandlerConfig(SecurityTokenHandlerConfigBuilder builder)
        {
            builder.Register(AudienceUri);
        }
    }
}
