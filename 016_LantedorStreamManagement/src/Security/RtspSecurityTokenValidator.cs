/*
 * Checks the security token carried in an RTSP request's X-SecurityToken header and turns it into
 * a typed success or error result. The constructor adds one token-handler setup to a shared
 * builder for each token kind that is switched on. Initialize must then run once, so that
 * DoFinalInitialization can build the inner validator that every later call uses.
 * ValidateSecurityToken resolves the token against the caller's client certificate, and
 * ValidateDecodedToken then branches on the token's audience. For plain media access tokens,
 * ValidateMediaAccessToken checks the privileges that the requested stream needs. Instances are
 * reference counted, so several owners can share one and only the last Dispose releases the logger
 * and the inner validator.
 */
namespace Lantedor.StreamManagement.Security
{
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Net.Streaming;
    using Lantedor.Net.Streaming.Rtsp;
    using Lantedor.Net.Streaming.Rtsp.Header;
    using Lantedor.Net.Streaming.Rtsp.Message;
    using Lantedor.Net.Streaming.Rtsp.Server;
    using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
    using Lantedor.Platform.Security.Claims;
    using Lantedor.Platform.Security.Trust;
    using Lantedor.Platform.Security.Utilities;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Threading.Tasks;
    using Lantedor.VideoSurveillance.Common;
    using Lantedor.VideoSurveillance.DataModel.Claims;
    using Sentinel.Common.Config.Enumerations;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Security.Cryptography.X509Certificates;
    /// <summary>
    /// Token validator for Media Router.
    /// </summary>
    public class RtspSecurityTokenValidator : IRtspSecurityTokenValidator, IDisposable
    {
        /// <summary>
        /// The logger
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Application Id from the role.
        /// </summary>
        private readonly Guid m_applicationId;

        /// <summary>
        /// Token validator to use.
        /// </summary>
        private ISecurityTokenValidator m_tokenValidator;

        /// <summary>
        /// Indicates if disposed or not.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Media Router certificate.
        /// </summary>
        public string LocatorCertificate { get; }

        /// <summary>
        /// Server Router certificate.
        /// </summary>
        public string SelfTrustCertificate { get; }

        /// <summary>
        /// Gets the trusted certificates manager
        /// </summary>
        protected ITrustedCertificatesManager TrustManager { get; }

        /// <summary>
        /// Display name.
        /// </summary>
        public string FriendlyName { get; }

        /// <summary>
        /// Id of media router
        /// </summary>
        public Guid MediaRouterId { get; }

        /// <summary>
        /// The instance reference count.
        /// </summary>
        private long m_refCount = 1;

        /// <summary>
        /// Filled by the constructor with one handler setup per enabled token kind, then handed to
        /// DoFinalInitialization when Initialize runs.
        /// </summary>
        private readonly SecurityTokenHandlerConfigBuilder m_validatorConfigBuilder;

        /// <summary>
        /// Protected, so callers go through CreateAndInitialize or CreateAndInitializeAsync, which
        /// also run Initialize. Until Initialize has run, m_tokenValidator is null.
        /// </summary>
        protected RtspSecurityTokenValidator(string friendlyName, Guid applicationId, Guid mediaRouterId, string mediaRouterCertificate,
            ITrustedCertificatesManager trustManager, bool allowMediaAccess, bool allowPtz, bool allowRedirectors, bool allowFusion, bool allowAnnounce,
            string selfTrustCertificate)
        {
            m_applicationId = applicationId;
            LocatorCertificate = mediaRouterCertificate;
            SelfTrustCertificate = selfTrustCertificate;
            TrustManager = trustManager;
            Logger = GlobalLogManager.CreateInstanceLogger(this, friendlyName);
            FriendlyName = friendlyName;
            MediaRouterId = mediaRouterId;

            m_validatorConfigBuilder = new SecurityTokenHandlerConfigBuilder();

            // Each flag that is set registers the handler setup for one token kind on the shared
            // builder. With every flag false, no setup is added.
            if (allowMediaAccess)
            {
                Lantedor.VideoSurveillance.DataModel.Claims.MediaAccessTokenDescriptor.SetupSecurityTokenHandlerConfig(m_validatorConfigBuilder);
            }

            if (allowPtz)
            {
                Lantedor.VideoSurveillance.DataModel.Claims.PtzStreamAccessTokenDescriptor.SetupSecurityTokenHandlerConfig(m_validatorConfigBuilder);
            }

            if(allowFusion)
            {
                Lantedor.VideoSurveillance.DataModel.Claims.FusionStreamAccessTokenDescriptor.SetupSecurityTokenHandlerConfig(m_validatorConfigBuilder);
            }

            if (allowAnnounce)
            {
                Lantedor.VideoSurveillance.DataModel.Claims.MediaAnnounceTokenDescriptor.SetupSecurityTokenHandlerConfig(m_validatorConfigBuilder);
            }

            // Redirector tokens are checked against a list of trusted servers built from
            // base64-encoded certificates, and both certificates are registered under the media
            // router id. A missing certificate is simply left out, so with neither present the
            // list is empty. A string that is not valid base64 makes Convert.FromBase64String
            // throw FormatException out of the constructor.
            if (allowRedirectors)
            {
                List<TrustedServer> servers = new List<TrustedServer>();
                if (!string.IsNullOrWhiteSpace(mediaRouterCertificate))
                {
                    servers.Add(new TrustedServer(mediaRouterId, new X509Certificate2(Convert.FromBase64String(mediaRouterCertificate))));
                }

                if (!string.IsNullOrEmpty(selfTrustCertificate))
                {
                    servers.Add(new TrustedServer(mediaRouterId, new X509Certificate2(Convert.FromBase64String(selfTrustCertificate))));
                }

                Lantedor.VideoSurveillance.DataModel.Claims.MediaRedirectorToken.SetupSecurityTokenHandlerConfig(m_validatorConfigBuilder, applicationId, servers);
            }
        }

        /// <summary>
        /// static method to initialize the token validator
        /// </summary>
        public static RtspSecurityTokenValidator CreateAndInitialize(string friendlyName, Guid applicationId, Guid mediaRouterId, string mediaRouterCertificate,
            ITrustedCertificatesManager trustManager, bool allowMediaAccess = false, bool allowPtz = false, bool allowRedirectors = false, bool allowFusion = false,
            bool allowAnnounce = false, string selfTrustCertificate = null)
        {
            var validator = new RtspSecurityTokenValidator(friendlyName, applicationId, mediaRouterId, mediaRouterCertificate, trustManager, allowMediaAccess, allowPtz, allowRedirectors, allowFusion, allowAnnounce, selfTrustCertificate);
            // Waits for Initialize synchronously and returns the instance it completes with, which
            // is the validator created just above.
            return TaskEx.GetResultOrRethrow(validator.Initialize());
        }

        /// <summary>
        /// static method to initialize the token validator
        /// </summary>
        public static Task<RtspSecurityTokenValidator> CreateAndInitializeAsync(
            string friendlyName,
            Guid applicationId,
            Guid mediaRouterId,
            string mediaRouterCertificate,
            ITrustedCertificatesManager trustManager,
            bool allowMediaAccess = false,
            bool allowPtz = false,
            bool allowRedirectors = false,
            bool allowFusion = false,
            bool allowAnnounce = false,
            string selfTrustCertificate = null)
        {
            var validator = new RtspSecurityTokenValidator(
                friendlyName,
                applicationId,
                mediaRouterId,
                mediaRouterCertificate,
                trustManager,
                allowMediaAccess,
                allowPtz,
                allowRedirectors,
                allowFusion,
                allowAnnounce,
                selfTrustCertificate);

            // Returns the initialization task without awaiting it, so any failure surfaces only
            // when the caller awaits the result.
            return validator.Initialize();
        }

        /// <summary>
        /// Initialize the validator
        /// </summary>
        public async Task<RtspSecurityTokenValidator> Initialize()
        {
            // The inner validator must exist before its own asynchronous initialization runs.
            // Returning this lets both factory methods hand back the ready instance.
            m_tokenValidator = DoFinalInitialization(m_validatorConfigBuilder);
            await m_tokenValidator.InitializeAsync().NoCapture();
            return this;
        }

        /// <summary>
        /// Virtual hook that lets a derived class supply a different inner validator built from the
        /// same builder. The default resolves issuers through TrustManager.
        /// </summary>
        protected virtual ISecurityTokenValidator DoFinalInitialization(SecurityTokenHandlerConfigBuilder configBuilder)
        {
            return new CustomIssuersSecurityTokenValidator(TrustManager, configBuilder, FriendlyName);
        }

        /// <summary>
        /// Dispose validator
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">True if disposing else false</param>
        protected void Dispose(bool disposing)
        {
            // The count starts at 1 for the creator, each IncreaseRefCount adds one, and every
            // call here removes one. Example: created (1), IncreaseRefCount (2), first Dispose
            // drops it to 1 and releases nothing, second Dispose drops it to 0 and disposes the
            // logger and the inner validator. After that, m_isDisposed makes later calls skip the
            // decrement.
            if (!m_isDisposed && Interlocked.Decrement(ref m_refCount) == 0)
            {
                // The finalizer passes false, so only an explicit Dispose touches the managed
                // members.
                if (disposing)
                {
                    Logger.Dispose();
                    m_tokenValidator.Dispose();
                }

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Finalize
        /// </summary>
        ~RtspSecurityTokenValidator()
        {
            // Runs only if GC.SuppressFinalize was never reached, meaning Dispose() was never
            // called on this instance.
            Dispose(false);
        }

        /// <summary>
        /// Increase the reference count of the instance.
        /// </summary>
        public void IncreaseRefCount()
        {
            // Interlocked keeps concurrent owners from losing increments. Each call must be
            // matched by one more Dispose call before resources are released.
            Interlocked.Increment(ref m_refCount);
        }

        /// <summary>
        /// Validate an incoming RTSP request that might contains a security token header.
        /// </summary>
        public RtspSecurityTokenValidationResult ValidateSecurityToken(RtspRequest request)
        {
            // If the header is absent or of another type, the as cast yields null, and the
            // empty-token check below returns an error without calling the inner validator.
            var header = request.Header.GetHeaderField("X-SecurityToken") as RtspHeaderSecurityToken;
            var securityToken = header?.ValueDecoded;
            if (string.IsNullOrEmpty(securityToken))
            {
                return RtspSecurityTokenValidationResult.FromError("Security token header not found");
            }

            // Any exception thrown while decoding the certificate, resolving the token or checking
            // audiences is logged with the application id and turned into an error result, so
            // callers always get a result instead of an exception.
            try
            {
                var clientCertificate = request.ClientCertificate;
                // The callback is the proof-of-possession check. It receives the proof the token
                // requires and returns true only when the request carried a base64 client
                // certificate that matches it. With no client certificate it returns false.
                SecurityTokenValidationResult result = m_tokenValidator.ResolveIdentity(securityToken, requiredProof =>
                {
                    return !string.IsNullOrEmpty(clientCertificate) && SecurityTokenValidator.IsMatch(new X509Certificate2(Convert.FromBase64String(clientCertificate)), requiredProof);
                });
                if (!result.Success)
                {
                    Logger.TraceWarning("Error validating security token: {0}", result.Error);
                    return RtspSecurityTokenValidationResult.FromError(result.Error);
                }

                // Only tokens the inner validator resolved successfully reach the audience checks.
                return ValidateDecodedToken(request, result, securityToken);
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "Error validating security token {0}", m_applicationId);
                return RtspSecurityTokenValidationResult.FromError(e);
            }
        }

        /// <summary>
        /// Validate requests with a decode security Token
        /// </summary>
        protected virtual RtspSecurityTokenValidationResult ValidateDecodedToken(RtspRequest request, SecurityTokenValidationResult result, string securityToken)
        {
            // Audiences are tested in a fixed order and the first match wins: redirector prefix,
            // PTZ aggregate, fusion, announce, service media access, then plain media access.
            // Anything else is rejected. The redirector match is by prefix, so any audience under
            // that path qualifies. SecurityInformation records the raw token and its expiry on the
            // request.
            if (result.UserToken.HasAudienceWithPrefix("lantedor://MediaRedirector/"))
            {
                request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);

                // The last argument is the source server read from the token's claims.
                return RtspSecurityTokenValidationResult.CreateSuccess(
                    result.UserToken,
                    result.UserIdentity,
                    typeof(MediaRedirectorToken),
                    MediaRedirectorToken.GetSourceServerFromClaims(result.UserIdentity));
            }

            if (result.UserToken.HasAudience("lantedor://PtzAggregateStream/"))
            {
                // A PTZ aggregate token is accepted only when the URL parses to Ptz streaming
                // mode. This path sets no SecurityInformation on the request.
                if (FusionStreamUriBuilder.Create(request.Url.ToString()).Build().Path.StreamingMode != StreamingMode.Ptz)
                {
                    Logger.TraceWarning("Error validating security token : Invalid streaming mode for ptz stream");
                    return RtspSecurityTokenValidationResult.FromError("Invalid streaming mode claim");
                }

                return RtspSecurityTokenValidationResult.CreateSuccess(
                    result.UserToken,
                    result.UserIdentity,
                    typeof(PtzStreamAccessTokenDescriptor),
                    Guid.Empty);
            }

            if (result.UserToken.HasAudience("lantedor://FusionStream/"))
            {
                var outParams = FusionStreamUriBuilder.Create(request.Url.ToString()).Build();

                var streamingMode = outParams.Path.StreamingMode;

                // Fusion tokens cover only Export and Playback URLs. Live or Ptz URLs fall through
                // to the error below.
                if (streamingMode == StreamingMode.Export || streamingMode == StreamingMode.Playback)
                {
                    request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);
                    // The authorized server claim is returned as the result's server id.
                    var authorizedServer = ServiceTokenDescriptor.AuthorizedServer.GetValue(result.UserIdentity);

                    return RtspSecurityTokenValidationResult.CreateSuccess(
                        result.UserToken,
                        result.UserIdentity,
                        typeof(FusionStreamAccessTokenDescriptor),
                        authorizedServer);
                }

                return RtspSecurityTokenValidationResult.FromError("Invalid FusionStream claim");
            }

            if (result.UserToken.HasAudience("lantedor://MediaAnnounce/"))
            {
                request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);
                return RtspSecurityTokenValidationResult.CreateSuccess(
                    result.UserToken,
                    result.UserIdentity,
                    typeof(MediaAnnounceTokenDescriptor),
                    Guid.Empty);
            }

            if (result.UserToken.HasAudience("lantedor://ServiceMediaAccessToken/"))
            {
                // The collection id from the URL scopes the conversion of the service token's
                // claims into regular media-access claims. The redirector server id is then read
                // from the converted claims, not from the original identity.
                Guid collectionId = FusionStreamUriBuilder.Create(request.Url.ToString()).Build().Path.CollectionId;
                var claims = ServiceMediaAccessTokenDescriptor.ConvertToRegularMediaAccessToken(result.UserIdentity, collectionId);
                request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);

                return RtspSecurityTokenValidationResult.CreateSuccess(
                    result.UserToken,
                    claims,
                    typeof(ServiceMediaAccessTokenDescriptor),
                    MediaAccessTokenDescriptor.GetRedirectorServerId(claims));
            }

            // Plain media access tokens are tested last. Unknown audiences are logged with all of
            // the token's audiences joined by "; ".
            if (!result.UserToken.HasAudience("lantedor://MediaAccessToken/"))
            {
                Logger.Warning?.Trace("Error validating security token : Unknown token audience " + result.UserToken.GetAudiences().StringJoin("; "));
                return RtspSecurityTokenValidationResult.FromError("Unknown token audience");
            }

            return ValidateMediaAccessToken(request, result, securityToken);
        }

        /// <summary>
        /// Derives the list of required privileges from the parsed URL, then checks them against
        /// the token's effective claims; admin tokens bypass the check.
        /// </summary>
        private RtspSecurityTokenValidationResult ValidateMediaAccessToken(RtspRequest request, SecurityTokenValidationResult result, string securityToken)
        {
            var outParams = FusionStreamUriBuilder.Create(request.Url.ToString()).Build();
            var collectionId = outParams.Path.CollectionId;

            // The collection authorization check applies only to URLs at or above the fusion
            // stream version. Older URLs skip it.
            if (outParams.Path.Version >= FeatureVersions.FusionStreamVersion)
            {
                var authorized = EntityAccessTokenRequest.IsEntityAuthorized(result.UserIdentity, collectionId);
                if (!authorized)
                {
                    Logger.TraceWarning("Error validating security token: Invalid collection claim");
                    return RtspSecurityTokenValidationResult.FromError("Invalid collection claim");
                }
            }

            // Newer URLs identify the media by media type, older ones by elementary id. This value
            // selects export versus playback and the audio or overlay privilege below.
            Guid mediaId = outParams.Path.Version >= FeatureVersions.FusionStreamVersion ? outParams.Path.MediaType : outParams.Path.ElementaryId;

            List<PrivilegedClaimDefinition> requiredTokens = new List<PrivilegedClaimDefinition>();

            // Other streaming modes add no mode privilege. Example: a Playback URL whose media id
            // equals StreamingType.Export requires Export instead of Playback.
            switch (outParams.Path.StreamingMode)
            {
                case StreamingMode.Live:
                    requiredTokens.Add(MediaAccessTokenDescriptor.Live);
                    break;
                case StreamingMode.Playback:
                    requiredTokens.Add(mediaId == StreamingType.Export
                        ? MediaAccessTokenDescriptor.Export
                        : MediaAccessTokenDescriptor.Playback);
                    break;
                case StreamingMode.Ptz:
                    requiredTokens.Add(MediaAccessTokenDescriptor.Ptz);
                    break;
                case StreamingMode.Export:
                    requiredTokens.Add(MediaAccessTokenDescriptor.Export);
                    break;
            }

            // Audio and overlay are mutually exclusive here. Audio is tested first, so a media id
            // that is audio never adds Overlay.
            if (StreamingType.IsAudio(mediaId))
            {
                requiredTokens.Add(MediaAccessTokenDescriptor.Audio);
            }
            else if (StreamingType.IsOverlayStream(mediaId))
            {
                requiredTokens.Add(MediaAccessTokenDescriptor.Overlay);
            }

            // Removing privacy protection is required when the path asks for original video
            // directly, or when an X-SrcFilters header lists original video. Both cases apply only
            // to URLs at or above the privacy protection version.
            if (outParams.Path.Version >= FeatureVersions.PrivacyProtection)
            {
                if (StreamingType.OriginalVideo == outParams.Path.MediaType)
                {
                    requiredTokens.Add(MediaAccessTokenDescriptor.RemovePrivacyProtection);
                }
                else
                {
                    var sourceFilters = request.Header.GetHeaderField("X-SrcFilters") as RtspHeaderSourceFilters;
                    if (sourceFilters != null && sourceFilters.MediaTypes.Contains(StreamingType.OriginalVideo))
                    {
                        requiredTokens.Add(MediaAccessTokenDescriptor.RemovePrivacyProtection);
                    }
                }
            }

            // Privileges are checked against these effective claims rather than the raw identity,
            // and the success result below returns them as its claims.
            var claims = MediaAccessTokenDescriptor.CreateEffectiveClaims(result.UserIdentity);

            // An admin flag skips every privilege check. The claims are replaced with service
            // claims scoped to the collection and the redirector server, and no
            // SecurityInformation is set on this path.
            if (claims.HasFlagClaim(MediaAccessTokenDescriptor.IsAdminClaimType))
            {
                Guid redirectorServerId = MediaAccessTokenDescriptor.GetRedirectorServerId(claims);

                claims = MediaAccessTokenDescriptor.CreateServiceClaims(
                    collectionId,
                    redirectorServerId);

                return RtspSecurityTokenValidationResult.CreateSuccess(
                    result.UserToken,
                    claims,
                    typeof(MediaAccessTokenDescriptor),
                    redirectorServerId);
            }

            // Only the first privilege that is not granted is reported. Example: a Live audio
            // request with Live granted but not Audio reports Audio, listing its required
            // privileges joined by ";".
            var missingPrivilege = requiredTokens.FirstOrDefault(p => !p.IsGranted(claims));

            if (missingPrivilege != null)
            {
                var error = "Error validating security token: Missing Privilege " + missingPrivilege.RequiredPrivileges.Select(p => p.ToPrettyString()).StringJoin(";");
                Logger.TraceWarning(error);
                return RtspSecurityTokenValidationResult.FromError(error);
            }

            // Only non-admin requests that pass every privilege check get SecurityInformation
            // attached.
            request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);

            return RtspSecurityTokenValidationResult.CreateSuccess(
                    result.UserToken,
                    claims,
                    typeof(MediaAccessTokenDescriptor),
                    Guid.Empty);
        }

        /// <summary>
        /// Resolves the session message's token with the same certificate proof check, but runs no
        /// audience or privilege checks, then copies the user claims onto the session.
        /// </summary>
        public bool UpdateSessionFromSecurityToken(Admittance.Session session)
        {
            var header = session.Args.Message.Header.GetHeaderField("X-SecurityToken") as RtspHeaderSecurityToken;
            var securityToken = header?.ValueDecoded;
            if (string.IsNullOrEmpty(securityToken))
            {
                return false;
            }

            try
            {
                var clientCertificate = session.Args.Message.ClientCertificate;
                SecurityTokenValidationResult result = m_tokenValidator.ResolveIdentity(securityToken, requiredProof =>
                {
                    return !string.IsNullOrEmpty(clientCertificate) && SecurityTokenValidator.IsMatch(new X509Certificate2(Convert.FromBase64String(clientCertificate)), requiredProof);
                });
                if (!result.Success)
                {
                    Logger.TraceWarning("Error validating security token {1}: {0}", result.Error, m_applicationId);
                    return false;
                }

                string userName;
                // Claims that are missing fall back to "<Unknown>", Guid.Empty and view level 0,
                // so every session field is always assigned once resolution succeeds.
                session.UserName = MediaAccessTokenDescriptor.Username.TryGetValue(result.UserIdentity, out userName) ? userName : "<Unknown>";

                Guid userId;
                session.UserId = MediaAccessTokenDescriptor.UserEntityId.TryGetValue(result.UserIdentity, out userId) ? userId : Guid.Empty;
                byte viewLevel;
                session.ViewLevel = MediaAccessTokenDescriptor.ViewingLevel.TryGetValue(result.UserIdentity, out viewLevel) ? viewLevel : (byte)0;
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "Error validating security token {0}", m_applicationId);
                return false;
            }

            return true;
        }
    }
}
