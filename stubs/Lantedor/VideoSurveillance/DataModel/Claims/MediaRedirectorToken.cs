// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the token a server issues itself for a
// redirector: audience lantedor://MediaRedirector/{server}, issued by the server's certificate (thumbprint), naming the
// source server and the entity, to be proved with the given certificate; valid one hour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;
using Lantedor.Platform.Security.Trust;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public static class MediaRedirectorToken
    {
        public const string AudiencePrefix = "lantedor://MediaRedirector/";

        public static readonly TimeSpan Validity = TimeSpan.FromHours(1);

        private static readonly ClaimDefinition<Guid> SourceServer = new ClaimDefinition<Guid>("sourceServer");

        /// <summary>
        /// Accepts redirector tokens issued by the given servers' certificates.
        /// </summary>
        public static void SetupSecurityTokenHandlerConfig(SecurityTokenHandlerConfigBuilder builder, Guid applicationId, List<TrustedServer> trustedServers)
        {
            builder.Register(AudiencePrefix, true, trustedServers.Select(s => s.Certificate.Thumbprint));
        }

        public static Guid GetSourceServerFromClaims(ClaimsIdentity identity)
        {
            return SourceServer.GetValue(identity);
        }

        public static string IssueToken(X509Certificate2 issuerCertificate, Guid sourceServer, Guid entity, X509Certificate2 proofCertificate, Guid audienceServer, out DateTime expirationTime)
        {
            expirationTime = DateTime.UtcNow + Validity;
            var token = new SecurityToken(
                new[] { AudiencePrefix + audienceServer.ToString("D") },
                issuerCertificate.Thumbprint,
                expirationTime,
                new[] { SourceServer.CreateClaim(sourceServer), new Claim(SecurityTokenManager.EntityClaimType, entity.ToString()) },
                proofCertificate?.Thumbprint);
            return token.Serialize();
        }
    }
}
