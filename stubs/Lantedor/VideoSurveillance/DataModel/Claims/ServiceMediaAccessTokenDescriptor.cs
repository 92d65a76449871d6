// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the media token of a service (a role) for
// the server it runs on.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public class ServiceMediaAccessTokenDescriptor : IGlobalAccessTokenDescriptor
    {
        public const string AudienceUri = "lantedor://ServiceMediaAccessToken/";

        public ServiceMediaAccessTokenDescriptor(Guid authorizedServer)
        {
            AuthorizedServer = authorizedServer;
        }

        public Guid AuthorizedServer { get; }

        public IEnumerable<Claim> Claims => new[] { ServiceTokenDescriptor.AuthorizedServer.CreateClaim(AuthorizedServer) };

        /// <summary>
        /// The claims of a regular media token for one collection: the service's claims, the collection, and its
        /// authorized server as the redirector server.
        /// </summary>
        public static ClaimsIdentity ConvertToRegularMediaAccessToken(ClaimsIdentity identity, Guid collectionId)
        {
            var claims = new List<Claim>(identity.Claims)
            {
                new Claim(SecurityTokenManager.EntityClaimType, collectionId.ToString()),
                MediaAccessTokenDescriptor.RedirectorServerId.CreateClaim(ServiceTokenDescriptor.AuthorizedServer.GetValue(identity)),
            };
            return new ClaimsIdentity(claims, identity.AuthenticationType);
        }

        public string Audience => AudienceUri;

        public static void SetupSecurityTokenHandlerConfig(SecurityTokenHandlerConfigBuilder builder)
        {
            builder.Register(AudienceUri);
        }
    }
}
