/*
 * Tests the security token flow for streaming. It covers SecurityInformationSource caching and
 * renewing tokens, the renewal strategies that supply them, and the RTSP validator that checks a
 * token against the requested camera and mode. Directory-backed tests use an in-process directory
 * parsed from XML, in which one camera is granted live viewing and the other has no privileges,
 * reached through a logged-on DirectoryClient. CountingSource records every token request, so a
 * test can tell how often a source went back to its strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Lantedor.DirectoryServer;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Trust;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Admittance;
using Lantedor.StreamManagement.Security;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class SecurityTests
    {
        /// <summary>
        /// The first camera is granted ViewLiveVideo in the directory, and the second has no
        /// privileges.
        /// </summary>
        private static readonly Guid s_camera = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0001");
        private static readonly Guid s_otherCamera = new Guid("6f1c2b5e-0c1d-4c57-9a33-0d9b3e0a0002");

        /// <summary>
        /// Base64 text placed in the directory's media router certificate attribute, and the tests
        /// only compare it as a string.
        /// </summary>
        private const string MediaRouterCertificate = "MIIBhTCCASugAwIBAgIUP3iZ17oXOCFaBcYBI3g3hgab9PAwCgYIKoZIzj0EAwIwFzEVMBMGA1UEAwwMTWVkaWEgcm91dGVyMCAXDTI2MTIxODE5MDIwMFoYDzIxMjYxMTI0MTkwMjAwWjAXMRUwEwYDVQQDDAxNZWRpYSByb3V0ZXIwWTATBgcqhkjOPQIBBggqhkjOPQMBBwNCAASikSVD7b6bV0ptxFoY0BI65vhFOEk6TRFcFffb8v8PcgOk+PaVctMlqQCIQlQou3j+9pW/tpF1zJ8d39gzBJrEo1MwUTAdBgNVHQ4EFgQUAJKPzvh2ftawiEnQdRaAdOdDXsgwHwYDVR0jBBgwFoAUAJKPzvh2ftawiEnQdRaAdOdDXsgwDwYDVR0TAQH/BAUwAwEB/zAKBggqhkjOPQQDAgNIADBFAiBzbTygpsGNwc48urcsjQt+OPwPWVH6MjasUVBboKlykwIhAK9TIXtEt0QukMLfXyIML8eiM9BK9bVcLZxMVbtUBKUZ";

        private static InProcessDirectory Directory()
        {
            // The user attributes match the credentials Proxy logs on with, and only the first
            // entity lists a privilege.
            return new InProcessDirectory(XDocument.Parse(
                "<directory user='admin' password='secret' supportsRtsps='true' mediaRouterCertificate='" + MediaRouterCertificate + "'>" +
                "<entity type='Camera' guid='" + s_camera + "' name='Lobby' privileges='ViewLiveVideo' />" +
                "<entity type='Camera' guid='" + s_otherCamera + "' name='Parking' />" +
                "</directory>"));
        }

        /// <summary>
        /// Logs on unless logOn is false, and the builder test relies on a proxy that has not
        /// logged on.
        /// </summary>
        private static IDatastoreProxy Proxy(InProcessDirectory directory, bool logOn = true)
        {
            var client = new DirectoryClient(directory);
            if (logOn)
            {
                Assert.True(client.LogOn("admin", "secret"));
            }
            return client.Proxy;
        }

        /// <summary>
        /// Each call appends the next call number, so calls.Count is both the number of requests
        /// and the token suffix: the first call gives token1 and the second token2. Validity is
        /// counted from the moment of the call.
        /// </summary>
        private static Func<Task<SecurityTokenResult>> CountingSource(List<int> calls, TimeSpan validity)
        {
            return () =>
            {
                calls.Add(calls.Count + 1);
                return Task.FromResult(new SecurityTokenResult("token" + calls.Count, DateTime.UtcNow + validity));
            };
        }

        [Fact]
        public async Task Source_AcquiresTheTokenOnce_WhileItIsValid()
        {
            var calls = new List<int>();
            var source = new SecurityInformationSource("camera", new DelegatedAccessStrategy(CountingSource(calls, TimeSpan.FromHours(1))));

            // With an hour of validity, both acquisitions must be served by one strategy call.
            Assert.Equal("token1", (await source.AcquireTokenResponseAsync()).TokenString);
            Assert.Equal("token1", (await source.AcquireTokenResponseAsync()).TokenString);
            Assert.Single(calls);
        }

        [Fact]
        public async Task Source_RenewsATokenThatExpiresWithinTheThreshold()
        {
            var calls = new List<int>();
            // Tokens live one minute but the renewal threshold is five, so the first token already
            // counts as close to expiry and the second call fetches token2.
            var source = new SecurityInformationSource("camera", new DelegatedAccessStrategy(CountingSource(calls, TimeSpan.FromMinutes(1))), renewalThreshold: TimeSpan.FromMinutes(5));

            await source.AcquireTokenResponseAsync();
            Assert.Equal("token2", (await source.AcquireTokenResponseAsync()).TokenString);
        }

        [Fact]
        public async Task Invalidate_WithANewStrategy_ReachesEverySourceOfThePropagator()
        {
            var calls = new List<int>();
            var first = new SecurityInformationSource("camera", new DelegatedAccessStrategy(CountingSource(calls, TimeSpan.FromHours(1))));
            // The copy is built from first, and its token is fetched before the invalidation, so
            // the test shows the invalidation reaching an already-used copy.
            var copy = new SecurityInformationSource(first);
            await copy.AcquireTokenResponseAsync();

            // After invalidating with a new strategy, both the copy and the original return the
            // updated token.
            await first.InvalidateAsync(new DelegatedAccessStrategy(() => Task.FromResult(new SecurityTokenResult("updated", DateTime.UtcNow.AddHours(1)))));

            Assert.Equal("updated", (await copy.AcquireTokenResponseAsync()).TokenString);
            Assert.Equal("updated", (await first.AcquireTokenResponseAsync()).TokenString);
        }

        [Fact]
        public async Task ApplySecurityHeaders_AddsTheTokenOnlyWithAMediaRouterCertificate()
        {
            // The third argument is the media router certificate, and the NoStrategy source has
            // none, so it is expected to add no header.
            var withCertificate = new SecurityInformationSource("camera", new DelegatedAccessStrategy(() => Task.FromResult(new SecurityTokenResult("abc", DateTime.UtcNow.AddHours(1)))), "Q0VSVA==");
            var without = new SecurityInformationSource("camera", new NoStrategy());
            var headers = new List<RtspHeaderField>();
            var noHeaders = new List<RtspHeaderField>();

            await withCertificate.ApplySecurityHeadersAsync(headers);
            await without.ApplySecurityHeadersAsync(noHeaders);

            // The single header decodes back to the raw token.
            Assert.Equal("abc", ((RtspHeaderSecurityToken)headers.Single()).ValueDecoded);
            Assert.Empty(noHeaders);
        }

        [Fact]
        public async Task Source_WithoutStrategy_RefusesATokenRequest_ButTakesANewCertificate()
        {
            // A default-constructed source has no strategy, so a token request throws, but a
            // certificate can still be set.
            var source = new SecurityInformationSource();
            await Assert.ThrowsAsync<InvalidOperationException>(() => source.AcquireTokenResponseAsync());

            await source.UpdateInformationsAsync(MediaRouterCertificate);
            Assert.Equal(MediaRouterCertificate, source.MediaRouterCertificateBase64);
        }

        [Fact]
        public async Task ExternalStrategy_GivesTheImportedToken()
        {
            var strategy = new ExternalRenewalStrategy();
            // Before SetToken there is no token, so the result is null.
            Assert.Null(await strategy.AcquireTokenAsync());

            strategy.SetToken("imported");

            Assert.Equal("imported", (await strategy.AcquireTokenAsync()).TokenString);
        }

        [Fact]
        public async Task RoleStrategy_GetsTheTokenTheRoleSends()
        {
            var requester = new SecurityTokenRequester(Guid.NewGuid());
            // The handler answers at once, embedding the requested entity in the token and passing
            // the request's context back with it.
            requester.SecurityTokenRequested += (sender, e) => requester.SetSecurityToken("role-token " + e.Entity, DateTime.UtcNow.AddHours(1), e.Context);
            ITokenRenewalStrategy strategy = new RoleRenewalStrategy(s_camera, requester).Create();

            // While the role is not marked running, the strategy yields null.
            Assert.Null(await strategy.AcquireTokenAsync());

            requester.SetRoleRunning(true);
            // The token embeds the camera id, which shows the strategy asked for that entity.
            Assert.Equal("role-token " + s_camera, (await strategy.AcquireTokenAsync()).TokenString);
        }

        [Fact]
        public void Requester_RoleGoingDown_ReleasesThePendingRequests()
        {
            var requester = new SecurityTokenRequester(Guid.NewGuid());
            requester.SetRoleRunning(true);
            // No handler is attached, so the request stays pending.
            IAsyncResult pending = requester.BeginSecurityTokenRequest(s_camera, null, null);
            Assert.False(pending.IsCompleted);

            requester.SetRoleRunning(false);

            // Stopping the role completes the pending request, and ending it gives null instead of
            // a token.
            Assert.Null(requester.EndSecurityTokenRequest(pending));
        }

        [Fact]
        public async Task DirectoryStrategy_GetsATokenForAnEntityOfTheDirectory()
        {
            IDatastoreProxy proxy = Proxy(Directory());

            // A camera in the directory gets a token valid into the future, a random id gets an
            // error starting with Unknown entity, and the announce strategy also returns a token.
            SecurityTokenResult known = await new DirectoryMediaAccessTokenRenewalStrategy(proxy, s_camera).AcquireTokenAsync();
            SecurityTokenResult unknown = await new DirectoryMediaAccessTokenRenewalStrategy(proxy, Guid.NewGuid()).AcquireTokenAsync();
            SecurityTokenResult announce = await new DirectoryAnnounceTokenRenewalStrategy(proxy, s_camera).AcquireTokenAsync();

            Assert.False(string.IsNullOrEmpty(known.TokenString));
            Assert.True(known.ValidUntil > DateTime.UtcNow);
            Assert.StartsWith("Unknown entity", unknown.ErrorDescription);
            Assert.False(string.IsNullOrEmpty(announce.TokenString));
        }

        [Fact]
        public void Builder_WithoutProxy_UsesNoStrategy_AndRefusesDuringLogOff()
        {
            // Without a proxy the builder falls back to NoStrategy, and with a proxy that has not
            // logged on it throws SecurityValidationDuringLogOffException.
            Assert.IsType<NoStrategy>(SecurityInformationSourceBuilder.Build("camera", null, s_camera).RenewalStrategyFactory);
            Assert.Throws<SecurityValidationDuringLogOffException>(() => SecurityInformationSourceBuilder.Build("camera", Proxy(Directory(), logOn: false), s_camera));
        }

        [Fact]
        public async Task MediaRouterStrategy_RenewsAnExpiredToken_AndKeepsItWhenTheRouterIsUnreachable()
        {
            IDatastoreProxy proxy = Proxy(Directory());
            // The built source is expected to pick up the directory's media router certificate,
            // which is checked against the constant below.
            SecurityInformationSource source = SecurityInformationSourceBuilder.Build("camera", proxy, s_camera);
            SecurityTokenResult token = await new DirectoryMediaAccessTokenRenewalStrategy(proxy, s_camera).AcquireTokenAsync();
            // An expiry a minute in the past makes the router strategy treat the token as due for
            // renewal.
            DateTime expired = DateTime.UtcNow.AddMinutes(-1);

            // Both calls pass the same token and certificate: the localhost URL is expected to
            // return a new token, and the other host to hand back the given expiry unchanged.
            SecurityTokenResult renewed = await new MediaRouterRenewalStrategy("rtsp://localhost/" + s_camera, token.TokenString, expired, source.MediaRouterCertificateBase64, null).Create().AcquireTokenAsync();
            SecurityTokenResult kept = await new MediaRouterRenewalStrategy("rtsp://elsewhere/" + s_camera, token.TokenString, expired, source.MediaRouterCertificateBase64, null).Create().AcquireTokenAsync();

            Assert.Equal(MediaRouterCertificate, source.MediaRouterCertificateBase64);
            Assert.NotEqual(token.TokenString, renewed.TokenString);
            Assert.True(renewed.ValidUntil > DateTime.UtcNow);
            Assert.Equal(expired, kept.ValidUntil);
        }

        [Fact]
        public async Task Validator_AcceptsADirectoryTokenForAGrantedStream_AndRefusesTheOthers()
        {
            InProcessDirectory directory = Directory();
            SecurityTokenResult token = await new DirectoryMediaAccessTokenRenewalStrategy(Proxy(directory), s_camera).AcquireTokenAsync();
            // Trusts only SecurityTokenManager.Issuer and allows media access.
            RtspSecurityTokenValidator validator = RtspSecurityTokenValidator.CreateAndInitialize("router", Guid.NewGuid(), Guid.NewGuid(), null, new TrustedIssuers(SecurityTokenManager.Issuer), allowMediaAccess: true);

            RtspRequest live = Request(s_camera, "Live", token.TokenString);
            RtspRequest playback = Request(s_camera, "Playback", token.TokenString);
            RtspRequest otherCamera = Request(s_otherCamera, "Live", token.TokenString);

            // A token for the first camera passes for Live and is copied onto the request.
            // Playback and Export fail for missing privileges, the other camera fails its
            // collection claim, and a request without a header gets its own error.
            Assert.True(validator.ValidateSecurityToken(live).Success);
            Assert.Equal(token.TokenString, live.SecurityInformation.SecurityToken);
            Assert.StartsWith("Error validating security token: Missing Privilege", validator.ValidateSecurityToken(playback).Error);
            Assert.StartsWith("Error validating security token: Missing Privilege", validator.ValidateSecurityToken(Request(s_camera, "Export", token.TokenString)).Error);
            Assert.Equal("Invalid collection claim", validator.ValidateSecurityToken(otherCamera).Error);
            Assert.Equal("Security token header not found", validator.ValidateSecurityToken(Request(s_camera, "Live", null)).Error);
        }

        [Fact]
        public async Task Validator_RefusesTokensOfUntrustedIssuers_AndUnknownAudiences()
        {
            SecurityTokenResult token = await new DirectoryMediaAccessTokenRenewalStrategy(Proxy(Directory()), s_camera).AcquireTokenAsync();
            // With no trusted issuers at all, even a valid token must fail.
            RtspSecurityTokenValidator untrusting = RtspSecurityTokenValidator.CreateAndInitialize("router", Guid.NewGuid(), Guid.NewGuid(), null, new TrustedIssuers(), allowMediaAccess: true);
            // This validator trusts the issuer but allows only PTZ, so a media request is refused.
            RtspSecurityTokenValidator ptzOnly = RtspSecurityTokenValidator.CreateAndInitialize("router", Guid.NewGuid(), Guid.NewGuid(), null, new TrustedIssuers(SecurityTokenManager.Issuer), allowPtz: true);

            Assert.False(untrusting.ValidateSecurityToken(Request(s_camera, "Live", token.TokenString)).Success);
            Assert.False(ptzOnly.ValidateSecurityToken(Request(s_camera, "Live", token.TokenString)).Success);
        }

        [Fact]
        public async Task UpdateSessionFromSecurityToken_FillsTheUserOfTheSession()
        {
            SecurityTokenResult token = await new DirectoryMediaAccessTokenRenewalStrategy(Proxy(Directory()), s_camera).AcquireTokenAsync();
            RtspSecurityTokenValidator validator = RtspSecurityTokenValidator.CreateAndInitialize("router", Guid.NewGuid(), Guid.NewGuid(), null, new TrustedIssuers(SecurityTokenManager.Issuer), allowMediaAccess: true);
            var session = new Session("s1", StreamingMode.Live, new RtspMessageReceivedEventArgs(Request(s_camera, "Live", token.TokenString)), null);
            var refused = new Session("s2", StreamingMode.Live, new RtspMessageReceivedEventArgs(Request(s_camera, "Live", null)), null);

            // Success also fills the session's user name from the directory account that obtained
            // the token.
            Assert.True(validator.UpdateSessionFromSecurityToken(session));
            Assert.Equal("admin", session.UserName);
            Assert.False(validator.UpdateSessionFromSecurityToken(refused));
            // Calling through the interface must give the same result as the direct call.
            Assert.True(((Lantedor.Net.Streaming.Rtsp.Server.IRtspSecurityTokenValidator)validator).UpdateSessionFromSecurityToken(session));
        }

        private static RtspRequest Request(Guid camera, string mode, string token)
        {
            // The URI carries the camera id, the live streaming type and the mode string, which
            // the validator checks against the token's claims.
            var request = new RtspRequest("DESCRIBE", new Uri("rtsp://router/" + camera + "/" + StreamingType.Live + "/" + mode + "?version=5.5"));
            // A null token leaves the security header out, which the validator reports as not
            // found.
            if (token != null)
            {
                request.Header.Add(new RtspHeaderSecurityToken(token));
            }
            return request;
        }

        /// <summary>
        /// An issuer is trusted only if it was passed to the constructor, so an empty instance
        /// trusts none.
        /// </summary>
        private sealed class TrustedIssuers : ITrustedCertificatesManager
        {
            private readonly string[] m_issuers;

            public TrustedIssuers(params string[] issuers)
            {
                m_issuers = issuers;
            }

            public bool IsTrusted(string issuer) => m_issuers.Contains(issuer);
        }
    }
}
