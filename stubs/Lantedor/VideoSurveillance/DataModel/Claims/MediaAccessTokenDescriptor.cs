// Stand-in for the security-token (claims) SDK (a sign-in service's client library, not rebuilt here): the token that gives access to the media
// of entities: the user's name, id and viewing level, the entity, the media privileges, the admin flag and the
// redirector server.
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    public class MediaAccessTokenDescriptor : IAccessTokenDescriptor<Guid>
    {
        public const string AudienceUri = "lantedor://MediaAccessToken/";

        public const string IsAdminClaimType = "isAdmin";

        public static readonly MediaAccessTokenDescriptor Instance = new MediaAccessTokenDescriptor();

        public static readonly ClaimDefinition<string> Username = new ClaimDefinition<string>(SecurityTokenManager.UsernameClaimType);

        public static readonly ClaimDefinition<Guid> UserEntityId = new ClaimDefinition<Guid>("userEntityId");

        public static readonly ClaimDefinition<byte> ViewingLevel = new ClaimDefinition<byte>("viewingLevel");

        public static readonly ClaimDefinition<Guid> RedirectorServerId = new ClaimDefinition<Guid>("redirectorServer");

        public static readonly PrivilegedClaimDefinition Live = new PrivilegedClaimDefinition(Privilege.ViewLiveVideo);

        public static readonly PrivilegedClaimDefinition Playback = new PrivilegedClaimDefinition(Privilege.ViewPlaybackVideo);

        public static readonly PrivilegedClaimDefinition Export = new PrivilegedClaimDefinition(Privilege.ExportVideo);

        public static readonly PrivilegedClaimDefinition Ptz = new PrivilegedClaimDefinition(Privilege.BasicPtzOperations);

        public static readonly PrivilegedClaimDefinition Audio = new PrivilegedClaimDefinition(Privilege.ListenToAudio);

        public static readonly PrivilegedClaimDefinition Overlay = new PrivilegedClaimDefinition(Privilege.ViewOverlays);

        public static readonly PrivilegedClaimDefinition RemovePrivacyProtection = new PrivilegedClaimDefinition(Privilege.RemovePrivacyProtection);

        public IEnumerable<Claim> Claims => new Claim[0];

        /// <summary>
        /// The claims that count for a request: those of the token.
        /// </summary>
        public static ClaimsIdentity CreateEffectiveClaims(ClaimsIdentity identity)
        {
            return new ClaimsIdentity(identity.Claims, identity.AuthenticationType);
        }

        public static Guid GetRedirectorServerId(ClaimsIdentity claims)
        {
            return RedirectorServerId.GetValue(claims);
        }

        /// <summary>
        /// The claims of a service reaching one collection through one redirector server.
        /// </summary>
        public static ClaimsIdentity CreateServiceClaims(Guid collectionId, Guid redirectorServerId)
        {
            return new ClaimsIdentity(new[]
            {
                new Claim(SecurityTokenManager.EntityClaimType, collectionId.ToString()),
                RedirectorServerId.CreateClaim(redirectorServerId),
            }, "Service");
        }

        public string Audience => AudienceUri;

        public static void SetupSecurityTokenHandlerConfig(SecurityTokenHandlerConfigBuilder builder)
        {
            builder.Register(AudienceUri);
        }
    }
}
