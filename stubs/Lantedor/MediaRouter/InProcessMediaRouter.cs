// Stand-in for the media router (a server that routes the streams of other machines; not rebuilt here): a plain
// in-process media router at the host (host:port) that the setting LANTEDOR_MEDIA_ROUTER (environment variable) names,
// else at "localhost". It answers an RTSP GET_PARAMETER for the token sent in X-SecurityToken (a token as the directory
// issues it) with a new token of the same issuer, audiences, claims and proof, valid one hour from now
// (X-SecurityToken, X-SecurityTokenValidity); a request without a readable token is answered 401 Unauthorized.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;

namespace Lantedor.MediaRouter
{
    public static class InProcessMediaRouter
    {
        public const string AddressVariable = "LANTEDOR_MEDIA_ROUTER";

        /// <summary>
        /// Whether the URL names the host (and port, when the setting gives one) that this media router serves.
        /// </summary>
        public static bool Serves(RtspUrl url)
        {
            string address = Environment.GetEnvironmentVariable(AddressVariable);
            var served = new Uri("rtsp://" + (string.IsNullOrEmpty(address) ? "localhost" : address));
            return string.Equals(url.Uri.Host, served.Host, StringComparison.OrdinalIgnoreCase) && (served.IsDefaultPort || url.Uri.Port == served.Port);
        }

        public static RtspResponse GetParameter(IEnumerable<RtspHeaderField> headers)
        {
            var field = headers?.OfType<RtspHeaderSecurityToken>().FirstOrDefault();
            SecurityToken token;
            try
            {
                token = SecurityToken.Parse(field?.ValueDecoded);
            }
            catch (FormatException)
            {
                return new RtspResponse(RtspResponseStatusCodes.Unauthorized);
            }
            DateTime validTo = DateTime.UtcNow + SecurityTokenManager.Validity;
            var renewed = new SecurityToken(token.GetAudiences(), token.Issuer, validTo, token.Claims, token.RequiredProof);
            var response = new RtspResponse(RtspResponseStatusCodes.Ok);
            response.Header.Add(new RtspHeaderSecurityToken(renewed.Serialize()));
            response.Header.Add(new RtspHeaderSecurityTokenValidity(validTo));
            return response;
        }
    }
}
